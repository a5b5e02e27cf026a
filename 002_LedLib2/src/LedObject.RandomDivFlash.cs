/*
 * Flashes one external LED device in a given color for about 200 milliseconds and then writes
 * color 0 to it; the device is picked by matching a division number. RandomExtLedDev3 scans
 * lstExtLedDev, a list shared with the rest of the LedObject partial class, for an entry whose
 * randomDivis equals the requested division. It then dispatches on that entry's extLDev value to
 * the controller field that drives that kind of hardware, such as monitor_led_obj, ram_led_obj,
 * gb_led_periphs, fenrotor_ldev_obj or cm_ldev_obj. Those fields are read here but not created, so
 * they must already hold controllers when a matching entry is reached. SkipNum is a separate
 * helper that reports whether a number occurs in a list.
 */
using Norrano.ULightingEffects.Devices;
using Norrano.ULightingEffects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Management;
using LedLib2.LedDevsUseIT8295;
using LedLib2.LedDevsUseIT8232;
using LedLib2.IT8297;


namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// Flashes the first device in lstExtLedDev whose randomDivis equals iDiv, then returns.
        /// Every listed case follows the same three steps: write the color, block the calling
        /// thread for 200 ms, then write color 0 or call a turn-off method. The whole call
        /// therefore takes at least 200 ms when a listed device matches and returns at once
        /// otherwise. Example: with entries whose divisions are 2, 5 and 5 and iDiv 5, only the
        /// first entry with division 5 is flashed, because every case ends in return.
        /// </summary>
        void RandomExtLedDev3(int iDiv, Color _color)
        {
            // An empty list does nothing. A null lstExtLedDev throws NullReferenceException when
            // foreach asks it for an enumerator.
            foreach (var item in lstExtLedDev)
            {
                // Entries with other divisions are passed over, so the scan goes on until some
                // entry matches.
                if (iDiv == item.randomDivis)
                {
                    // Once an entry matches, the method always returns from inside this switch,
                    // including through default. An entry whose device type is not listed
                    // therefore ends the search, and later entries with the same division are
                    // never tried.
                    switch (item.extLDev)
                    {
                        case ExtLedDev.SELTEVIA_Monitor_Model_0:
                            // The color is passed as the packed 32-bit ARGB int from Color.ToArgb.
                            // This monitor call takes one more argument than the SSD calls below.
                            monitor_led_obj.SetLedEffect(LMode_8297.Static, _color.ToArgb(), -1, 9, -1, true);
                            // This 200 ms pause is the visible length of the flash. Removing it
                            // would send the clear right after the set, so the color might never
                            // show.
                            Thread.Sleep(200);
                            // The same call is repeated with color 0 (all ARGB channels zero),
                            // which ends the flash.
                            monitor_led_obj.SetLedEffect(LMode_8297.Static, 0, -1, 9, -1, true);
                            // Returning here stops the scan, so any other entry with the same
                            // division is not flashed.
                            return;
                        // The two SSD device types each have their own controller field but use
                        // the same IT8232 static-mode call pattern.
                        case ExtLedDev.SELTEVIA_MDot2_SSD:
                            aor_md2_ssd.SetLedEffect(IT8232_LedMode.Static, _color.ToArgb(), 0, 9, true);
                            Thread.Sleep(200);
                            aor_md2_ssd.SetLedEffect(IT8232_LedMode.Static, 0, 0, 9, true);
                            return;
                        case ExtLedDev.SELTEVIA_PCIe_SSD:
                            aor_pcie_ssd.SetLedEffect(IT8232_LedMode.Static, _color.ToArgb(), 0, 9, true);
                            Thread.Sleep(200);
                            aor_pcie_ssd.SetLedEffect(IT8232_LedMode.Static, 0, 0, 9, true);
                            return;
                        // These five graphics-card device types share one branch. The target is
                        // read from gb_led_periphs.GraphicsType on each call instead of being a
                        // fixed constant, so it depends on what that property holds when the flash
                        // runs.
                        case ExtLedDev.VGA_N20_FAN:
                        case ExtLedDev.VGA_N20_FAN_NO_BK:
                        case ExtLedDev.VGA_N20_WO:
                        case ExtLedDev.VGA_N20_WC:
                        case ExtLedDev.VGA_N166:
                            // SetPeriphsColor takes a uint. In C#'s default unchecked context the
                            // cast keeps the bits: Color.Red.ToArgb() is -65536 (0xFFFF0000),
                            // which becomes 4294901760.
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, 0);
                            return;
                        // The fan box uses the 8297 static mode, but its call has one argument
                        // fewer than the monitor call above.
                        case ExtLedDev.GB_FanBox:
                            fanboxObj.SetLedEffect(LMode_8297.Static, _color.ToArgb(), 0, 9, true);
                            Thread.Sleep(200);
                            fanboxObj.SetLedEffect(LMode_8297.Static, 0, 0, 9, true);
                            return;
                        // All twelve memory-module device types in this group go to the single
                        // ram_led_obj controller, so any one of them flashes through the same
                        // object.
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
                            // SetLEDEffect2 gets mode 1 as a plain int rather than an enum member.
                            // The clearing call two lines below passes the same arguments except
                            // for color 0.
                            ram_led_obj.SetLEDEffect2(1, _color.ToArgb(), 0, 9, false, true);
                            Thread.Sleep(200);
                            ram_led_obj.SetLEDEffect2(1, 0, 0, 9, false, true);
                            return;
                        // This SSD type uses the same SetLEDEffect2 argument pattern as the memory
                        // branch, but through the pdmDisk controller.
                        case ExtLedDev.KLEVV_MDot2_SSD:
                            pdmDisk.SetLEDEffect2(1, _color.ToArgb(), 0, 9, false, true);
                            Thread.Sleep(200);
                            pdmDisk.SetLEDEffect2(1, 0, 0, 9, false, true);
                            return;
                        // These two types run the same GraphicsType-based code as the
                        // graphics-card group above and reach the same target.
                        case ExtLedDev.GB_VGACard:
                        case ExtLedDev.GB_VGACard2Fan:
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(gb_led_periphs.GraphicsType, 0);
                            return;
                        // From here to the NVLink case, each device type maps to exactly one
                        // GB_LED_PERIPHERALS constant. That constant is passed to both the set
                        // call and the clear call, so the two always address the same device.
                        case ExtLedDev.Keyboard_XK700:
                            // The keyboard constant is written out here, so this branch does not
                            // depend on GraphicsType.
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_104K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_XK700_104K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K7_104K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_104K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_104K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K7_105K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_105K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_105K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K7_106K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_106K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_106K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K7_109K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_109K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K7_109K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K9_104K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_104K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_104K, 0);
                            return;
                        case ExtLedDev.Keyboard_SELTEVIA_K9_105K:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_105K, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_K_K9_105K, 0);
                            return;
                        case ExtLedDev.Mouse_XM300:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_XM300, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_XM300, 0);
                            return;
                        case ExtLedDev.Mouse_SELTEVIA_M2:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M2, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M2, 0);
                            return;
                        case ExtLedDev.Mouse_SELTEVIA_M3:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M3, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M3, 0);
                            return;
                        case ExtLedDev.Mouse_SELTEVIA_M4:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M4, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M4, 0);
                            return;
                        case ExtLedDev.Mouse_SELTEVIA_M5:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M5, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_M_M5, 0);
                            return;
                        // The two IXEB device types get separate constants even though the rest of
                        // their code is the same.
                        case ExtLedDev.GB_1070IXEB:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1070IXEB, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1070IXEB, 0);
                            return;
                        case ExtLedDev.GB_1080IXEB:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1080IXEB, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_1080IXEB, 0);
                            return;
                        // Same set, wait and clear pattern, with the gaming box constant.
                        case ExtLedDev.GB_GamingBox:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_GAMINGBOX, 0);
                            return;
                        // Both headphone device types go through gb_led_periphs with their own
                        // constants.
                        case ExtLedDev.Headphone_XH300:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XH300, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XH300, 0);
                            return;
                        case ExtLedDev.Headphone_SELTEVIA_H5:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_H5, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_H5, 0);
                            return;
                        // The three case device types each pass their own constant, and AC300LITE
                        // below has one more.
                        case ExtLedDev.Case_AC300W:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W, 0);
                            return;
                        case ExtLedDev.Case_XC300W:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC300W, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC300W, 0);
                            return;
                        case ExtLedDev.Case_XC700W:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC700W, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XC700W, 0);
                            return;
                        // The cooler device types, including ATC800 further down, follow the same
                        // per-constant pattern.
                        case ExtLedDev.CpuCooler_XTC700:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XTC700, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_XTC700, 0);
                            return;
                        case ExtLedDev.CpuCooler_ATC700:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC700, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC700, 0);
                            return;
                        // The pad device type uses the same pattern with its own constant.
                        case ExtLedDev.LedPad_P7:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_P7, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_P7, 0);
                            return;
                        case ExtLedDev.Case_AC300LITE:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AC300W_LITE, 0);
                            return;
                        // This ATC800 case is separate from the ATC700 case above and uses a
                        // different constant.
                        case ExtLedDev.CpuCooler_ATC800:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC800, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_ATC800, 0);
                            return;
                        case ExtLedDev.GB_AIO:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AIO, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_X_AIO, 0);
                            return;
                        // This is the last branch that goes through gb_led_periphs. The remaining
                        // branches use other controller objects.
                        case ExtLedDev.VGA_NVLINK:
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            gb_led_periphs.SetPeriphsColor(GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_NVLINK, 0);
                            return;
                        // Fenrotor devices need two calls to show the color: SetLedMode with mode
                        // 0 first, then SetLedColor.
                        case ExtLedDev.FENROTOR_KM780:
                            // The mode is set before the color. Clearing afterwards only writes
                            // color 0 and leaves the mode set here unchanged.
                            fenrotor_ldev_obj.SetLedMode(ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, 0);
                            fenrotor_ldev_obj.SetLedColor(ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            // Only the color is reset. No mode call is made after the flash.
                            fenrotor_ldev_obj.SetLedColor(ZalleRaLedDevice.FenrotorDevice.Keyboard_KM780, 0);
                            return;
                        case ExtLedDev.FENROTOR_MX780:
                            fenrotor_ldev_obj.SetLedMode(ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, 0);
                            fenrotor_ldev_obj.SetLedColor(ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, (uint)_color.ToArgb());
                            Thread.Sleep(200);
                            fenrotor_ldev_obj.SetLedColor(ZalleRaLedDevice.FenrotorDevice.Mouse_MX780, 0);
                            return;
                        // GarleLix keyboard types end their flash with TurnOff_Keyboard instead of
                        // a second color write of 0.
                        case ExtLedDev.GarleLix_DEV_MKeys_L:
                            // For GarleLix devices, the color is set together with the Still
                            // mode in one call.
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            // TurnOff_Keyboard takes no device argument, unlike the SetLedMode
                            // call above, which names the specific model.
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        case ExtLedDev.GarleLix_DEV_MKeys_S:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        case ExtLedDev.GarleLix_DEV_MKeys_L_White:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_L_White,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        case ExtLedDev.GarleLix_DEV_MKeys_M_White:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M_White,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        // GarleLix mouse types end with TurnOff_Mouse instead, so the turn-off
                        // call depends on whether the device is a keyboard or a mouse.
                        case ExtLedDev.GarleLix_DEV_MMouse_L:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_L,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            // As with the keyboard turn-off, no device argument is passed here.
                            cm_ldev_obj.TurnOff_Mouse();
                            return;
                        case ExtLedDev.GarleLix_DEV_MMouse_S:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MMouse_S,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Mouse();
                            return;
                        case ExtLedDev.GarleLix_DEV_MKeys_M:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_M,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        case ExtLedDev.GarleLix_DEV_MKeys_S_White:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MKeys_S_White,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Keyboard();
                            return;
                        // The MM520 and MM530 device types are grouped with the mice and use
                        // TurnOff_Mouse.
                        case ExtLedDev.GarleLix_DEV_MM520:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MM520,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Mouse();
                            return;
                        case ExtLedDev.GarleLix_DEV_MM530:
                            cm_ldev_obj.SetLedMode(GarleLixLedDevice.CM_LED_Device.DEV_MM530,
                                GarleLixLedDevice.CM_LED_Mode.Still, (uint)(_color.ToArgb()));
                            Thread.Sleep(200);
                            cm_ldev_obj.TurnOff_Mouse();
                            return;
                        // The LiteOn SSD branch is the only one that passes separate color
                        // channels instead of a packed ARGB value.
                        case ExtLedDev.LiteOn_PCIeSSD:
                            // Only R, G and B are sent, so the alpha of _color has no effect on
                            // this device. For example, Color.FromArgb(0, 255, 0, 0) still sends
                            // 255, 0, 0.
                            pcie_md2_card_ldev_obj.SetLedEffect(Peripheral_LedMode.Static, _color.R, _color.G,
                                _color.B, 9, 0, true);
                            Thread.Sleep(200);
                            // The flash ends with TurnOff rather than a static write of zero
                            // channels.
                            pcie_md2_card_ldev_obj.TurnOff();
                            return;
                        // Unlisted device types with a matching division do nothing, but they
                        // still end the method, as noted at the switch.
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when iSkip occurs at least once in lstNum and false otherwise, the same
        /// result as lstNum.Contains(iSkip). Example: iSkip 3 with list {1, 3, 5} returns true at
        /// the second element. iSkip 4 with the same list returns false. A null lstNum throws
        /// NullReferenceException at the Count check.
        /// </summary>
        bool SkipNum(int iSkip, List<int> lstNum)
        {
            // The result defaults to false, so a full scan without a match returns false.
            bool bRet = false;
            // An empty list returns false at once. Without this check the loop would not run and
            // the result would still be false.
            if (lstNum.Count < 1)
            {
                return false;
            }

            // The scan is linear in the list length, and duplicate values do not change the
            // result.
            foreach (var item in lstNum)
            {
                if (iSkip == item)
                {
                    bRet = true;
                    // Stopping at the first match is enough because later matches cannot change
                    // the true result.
                    break;
                }
            }
            // Reached both after a break on a match and after a full scan that found none.
            return bRet;
        }
    }
}
