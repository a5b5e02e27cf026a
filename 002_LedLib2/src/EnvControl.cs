using System.Runtime;

using Environment;

using Norrano.Utility.CPUID;
using Norrano.Utility.PciControl;
using Norrano.EasyTune;
using FlashTool;
using System.Windows;

using MONITORCONTROLLIB;

namespace LedLib2
{
}
