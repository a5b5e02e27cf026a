// Stand-in for the maker's ANC (noise-cancelling audio codec) support kinds (namespace NORRANO).
namespace NORRANO
{
    public enum ANC
    {
        None = 0,
        IGO = 1,
        Cmedia = 2
    }
}
