using LedLib2;

namespace LedLib2.RAMLed
{
}
