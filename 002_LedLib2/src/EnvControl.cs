using System.Runtime;


using System.Windows;


namespace LedLib2
{
}
