/*
 * Flashes one external LED device in a caller-supplied colour for about 100 ms and then darkens
 * it; the device is picked by a division index. The only method walks the shared list lstExtLedDev
 * and routes the request to one of several driver objects held by LedObject: fan box, peripheral,
 * monitor, RAM, Fenrotor, GarleLix and PCIe SSD handlers. Each of these takes the colour in its
 * own form. Most paths set the colour, block the calling thread with Thread.Sleep(100), then write
 * a zero colour or call a turn-off method, so the call returns only after the flash ends. At most
 * one device is touched per call, because every handled branch leaves the loop.
 */
using System.Threading;
using Norrano;
using Norrano.ULightingEffects.Devices;
using Norrano.ULightingEffects;
using LedUsbDongle;

using LedLib2.IT8297;
using static LedLib2.IT8297.LEDBox_8297;

using LedLib2.LedDevsUseIT8295;

using LedLib2.GBPeripheralsLedAPI;
using LedLib2.GarleLixLedDevice;
using LedLib2.ZalleRaLedDevice;
using System.Drawing;

namespace LedLib2
{
    public partial class LedObject
    {
        #region local method
       
        /// <summary>
        /// Handles one division index per call. iDiv is checked first against the fan box, N20 and
        /// monitor index ranges, then against each listed device's DivsNum. The fan box branch
        /// passes the colour on without a sleep or reset, while every other handled path blocks for
        /// 100 ms. If no branch matches, the method returns without doing anything.
        /// </summary>
        void RandomExtLedDev2(int iDiv, Color _color)
        {
            // The range checks inside the loop do not depend on item, so they are decided on the
            // first pass. With an empty lstExtLedDev the loop body never runs, so not even the fan
            // box, N20 or monitor paths are reached.
            foreach (var item in lstExtLedDev)
            {
                // The range checks come before the DivsNum match. An index in one of these ranges
                // is therefore never looked up in the device list, even if some item has the same
                // number.
                if (IsFanBoxDivs(iDiv))
                {
                    // The fan box takes an index relative to its own block: iDiv equal to
                    // FanBox_StartIdx plus 2 becomes fan box index 2. Nothing here turns the light
                    // back off, so any reset is left to Run_Random.
                    fanboxObj.Run_Random(iDiv - FanBox_StartIdx, _color);
                    // Leaves the foreach, so a range branch runs once per call rather than once
                    // per list item.
                    break;
                }
                else if (IsN20Divs(iDiv))
                {
                    // N20 divisions drive the same GraphicsType target as the GB_VGACard cases
                    // below. ToArgb packs alpha into the top byte and the cast keeps the bits, so
                    // opaque red (int -65536) is sent as 0xFFFF0000.
                    gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, (uint)_color.ToArgb());
                    // The 100 ms pause is how long the flash stays visible, and it blocks whatever
                    // thread called this method.
                    Thread.Sleep(100);
                    // Zero means every channel is off, alpha included, which darkens the graphics
                    // lighting.
                    gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, 0);
                    break;
                }
                else if (IsSelteviaMinitorDivs(iDiv))
                {
                    // The monitor gets the colour as a signed ARGB int, not cast to uint, in
                    // Static mode. The other arguments are the same literals in both calls, so
                    // only the colour differs between on and off.
                    monitor_led_obj.SetLedEffect(LMode_8297.Static, _color.ToArgb(), -1, 9, -1, true);
                    Thread.Sleep(100);
                    monitor_led_obj.SetLedEffect(LMode_8297.Static, 0, -1, 9, -1, true);
                    break;
                }
                else if (iDiv == item.DivsNum)
                {
                    // Reached only for the first item whose DivsNum equals iDiv; later items with
                    // the same number are never flashed.
                    switch (item.extLDev)
                    {
                        // All RAM types in this group share one driver object, so every one of
                        // them flashes the same way whatever its brand.
                        case ExtLedDev.Kingston_RAM:
                        case ExtLedDev.Corsair_RAM:
                        case ExtLedDev.Apacer_RAM:
                        case ExtLedDev.Micron_RAM:
                        case ExtLedDev.DDR_USE_IT8295:
                        case ExtLedDev.Patriot_RAM:
                        case ExtLedDev.Ballistix_RAM:
                        case ExtLedDev.SELTEVIA_DDR_USE_IT8295:
                        case ExtLedDev.Corsair_RAM_V2:
                        case ExtLedDev.Galax_RAM:
                        case ExtLedDev.Ene_Tech:
                        case ExtLedDev.SELTEVIA_DDR_V2:
                            // The RAM driver takes separate red, green and blue bytes, so the
                            // alpha in _color is dropped here.
                            ram_led_obj.SetLEDEffect(_color.R, _color.G, _color.B, -1, -1, false);
                            Thread.Sleep(100);
                            // Writing black with the same trailing arguments ends the flash.
                            ram_led_obj.SetLEDEffect(0, 0, 0, -1, -1, false);
                            break;
                        // Both graphics card types use the driver's current GraphicsType rather
                        // than a fixed device id, the same target as the N20 branch.
                        case ExtLedDev.GB_VGACard:
                        case ExtLedDev.GB_VGACard2Fan:
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, 0);
                            break;
                        case ExtLedDev.Keyboard_XK700:
                            // From here, each peripheral case follows one pattern: a fixed
                            // GB_LED_PERIPHERALS id, the colour as uint ARGB, a 100 ms pause, then
                            // 0 for off. Adding a peripheral means another case that passes its
                            // own id to both calls.
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_XK700_104K, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_XK700_104K, 0);
                            break;
                        case ExtLedDev.Keyboard_SELTEVIA_K7:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_K7_104K, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_K7_104K, 0);
                            break;
                        case ExtLedDev.Keyboard_SELTEVIA_K9:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_K9_104K, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_K_K9_104K, 0);
                            break;
                        case ExtLedDev.Mouse_XM300:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_XM300, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_XM300, 0);
                            break;
                        case ExtLedDev.Mouse_SELTEVIA_M2:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M2, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M2, 0);
                            break;
                        case ExtLedDev.Mouse_SELTEVIA_M3:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M3, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M3, 0);
                            break;
                        case ExtLedDev.Mouse_SELTEVIA_M4:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M4, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M4, 0);
                            break;
                        case ExtLedDev.Mouse_SELTEVIA_M5:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M5, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_M_M5, 0);
                            break;
                        case ExtLedDev.GB_1070IXEB:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_1070IXEB, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_1070IXEB, 0);
                            break;
                        case ExtLedDev.GB_1080IXEB:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_1080IXEB, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_1080IXEB, 0);
                            break;
                        case ExtLedDev.GB_GamingBox:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX, 0);
                            break;
                        case ExtLedDev.Headphone_XH300:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XH300, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XH300, 0);
                            break;
                        case ExtLedDev.Headphone_SELTEVIA_H5:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_H5, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_H5, 0);
                            break;
                        case ExtLedDev.Case_AC300W:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_AC300W, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_AC300W, 0);
                            break;
                        case ExtLedDev.Case_XC300W:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XC300W, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XC300W, 0);
                            break;
                        case ExtLedDev.Case_XC700W:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XC700W, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XC700W, 0);
                            break;
                        case ExtLedDev.CpuCooler_XTC700:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XTC700, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_XTC700, 0);
                            break;
                        case ExtLedDev.CpuCooler_ATC700:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_ATC700, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_ATC700, 0);
                            break;
                        case ExtLedDev.LedPad_P7:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_P7, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_P7, 0);
                            break;
                        case ExtLedDev.Case_AC300LITE:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE, 0);
                            break;
                        case ExtLedDev.CpuCooler_ATC800:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_ATC800, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_X_ATC800, 0);
                            break;
                        case ExtLedDev.VGA_NVLINK:
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            gb_led_periphs.SetPeriphsColor(GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK, 0);
                            break;
                        case ExtLedDev.FENROTOR_KM780:
                            // The mode is set to 0 before the colour is written, and only the
                            // colour is cleared afterwards, so the device stays in mode 0 once the
                            // flash ends.
                            fenrotor_ldev_obj.SetLedMode(FenrotorDevice.Keyboard_KM780, 0);
                            fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Keyboard_KM780, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            // Zero ARGB darkens the keyboard; the mouse case below does the same
                            // for its own device.
                            fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Keyboard_KM780, 0);
                            break;
                        case ExtLedDev.FENROTOR_MX780:
                            fenrotor_ldev_obj.SetLedMode(FenrotorDevice.Mouse_MX780, 0);
                            fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Mouse_MX780, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            fenrotor_ldev_obj.SetLedColor(FenrotorDevice.Mouse_MX780, 0);
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_L:
                            // GarleLix devices get colour and Still mode in one call. They
                            // are turned off with a per-class call, so every keyboard or every
                            // mouse is darkened, not just the named model.
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_L, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_S:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_S, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_L_White:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_L_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_M_White:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_M_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MMouse_L:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MMouse_L, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Mouse();
                            break;
                        case ExtLedDev.GarleLix_DEV_MMouse_S:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MMouse_S, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Mouse();
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_M:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_M, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MKeys_S_White:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MKeys_S_White, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Keyboard();
                            break;
                        case ExtLedDev.GarleLix_DEV_MM520:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MM520, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Mouse();
                            break;
                        case ExtLedDev.GarleLix_DEV_MM530:
                            cm_ldev_obj.SetLedMode(CM_LED_Device.DEV_MM530, CM_LED_Mode.Still, (uint)_color.ToArgb());
                            Thread.Sleep(100);
                            cm_ldev_obj.TurnOff_Mouse();
                            break;
                        case ExtLedDev.LiteOn_PCIeSSD:
                            // The PCIe SSD takes R, G, B bytes in Static mode like the RAM path,
                            // but it is switched off by TurnOff rather than by writing black.
                            pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, _color.R, _color.G, _color.B, 9, 0, true);
                            Thread.Sleep(100);
                            pcie_md2_card_ldev_obj.TurnOff();
                            break;
                        // A device type not listed above still matches DivsNum but produces no
                        // flash. The break below still ends the loop.
                        default:
                            break;
                    }//switch (item.extLDev)
                    // Ends the foreach once the matching item is handled, so the search stops at
                    // the first device with this DivsNum.
                    break;
                }//else if (iDiv == item.DivsNum)
            }//foreach (var item in lstExtLedDev)

        }
        #endregion
    }//public class LedObject
}
