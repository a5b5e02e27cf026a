using System.Runtime;


using Norrano.EasyTune;
using System.Windows;


namespace LedLib2
{
}
