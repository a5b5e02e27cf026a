/*
 * Pairs an integer id with an integer value, both set by the constructor.
 */
namespace ucMonitor.Helper
{
    public class GTestObj
    {
        public int id = 0;
        public int value = 0;
        public GTestObj(int _id, int _value)
        {
            id = _id;
            value = _value;
        }
    }
}
