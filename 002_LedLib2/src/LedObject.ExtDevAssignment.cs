/*
 * Builds the ordered list of external LED devices and gives each one a block of slots in a shared
 * zone index space, then loads the timing and speed values the lighting MCUs use. AssignExtLedDev
 * starts the index after the onboard zones, which depend on the active controller flag or the
 * platform. It then appends each detected device in a fixed order, advancing a running start index
 * by that device's zone count and a separate counter by one. The final index becomes iMaxDivis,
 * and some multi-zone devices also record their own start index. The other methods read VGA timing
 * and start-delay triples from an XML file, keyed by chip and MCU count, and seed or read the
 * breath, flash and auto speed registers as half, base and double values.
 */
using System;
using System.Threading;
using System.IO;
using Norrano.Engine;
using Norrano.EasyTune.Common;
using Norrano.EnvironmentControl.Common;
using Norrano;
using Norrano.ULightingEffects;


namespace LedLib2
{
	#region LedLib2 use LLAPI
	public partial class LedObject
	{
        /// <summary>
        /// 產生 Ext Led Dev 有那些設備集合
        /// </summary>
        private void AssignExtLedDev()
                  {
            // Two counters move together through the method. iExtLedDev_StartIdx is the first zone
            // slot of the next device and grows by that device's zone count. divis_for_random
            // grows by exactly one per added device, so it ends as a device ordinal rather than a
            // zone total. The order of the blocks below sets every device's slot range, so
            // inserting or reordering a block shifts the indices of all later devices. The result
            // reflects the detection objects as they stand when this runs.
            int iExtLedDev_StartIdx = -1;
            // FanBox_StartIdx is reset so it stays -1 when no fan box is added. The other
            // per-device start fields set below are only written when their device is present, so
            // they keep older values otherwise.
            FanBox_StartIdx = -1;
            // With one of the three controller flags set, both counters start at that controller's
            // onboard zone count, and the first flag that is true wins. For example, if
            // it8297_max_divs is 5, the first external device gets start index 5 and ordinal 5.
            if (this.bUseIT7236)
            {
                iExtLedDev_StartIdx = this.divis_for_random = this.it7236_max_divs;
            }
            else if (this.bUseIT8295)
            {
                iExtLedDev_StartIdx = this.divis_for_random = this.it8295_max_divs;
            }
            else if (this.bUseIT8297)
            {
                iExtLedDev_StartIdx = this.divis_for_random = this.it8297_max_divs;
            }
            else
            {
                // Without a controller flag, only the start index is chosen here. divis_for_random
                // is not assigned on this path and keeps whatever value it already holds.
                switch (this.monoPaltform)
                {
                    case MonocPlatform.I_B360_Mono:
                    case MonocPlatform.I_Z370_Mono:
                    case MonocPlatform.I_H370_Mono:
                    case MonocPlatform.I_H310_Mono:
                    case MonocPlatform.A_AM4_Mono:
                    case MonocPlatform.A_B450_Mono:
                    case MonocPlatform.I_Z390_Mono_PCH:
                    case MonocPlatform.I_Z390_Mono_IT8688:
                    case MonocPlatform.I_B365_Mono:
                        // The listed platforms reserve slots 0 and 1 for onboard zones, so
                        // external devices begin at 2. Every other platform value starts at 0.
                        iExtLedDev_StartIdx = 2;
                        break;
                    default:
                        iExtLedDev_StartIdx = 0;
                        break;
                }
            }

            // The list is rebuilt from scratch on each call, so repeated calls do not pile up
            // duplicate entries.
            if (lstExtLedDev.Count > 0)
            {
                lstExtLedDev.Clear();
            }

            // RAM lighting is added only when RAM sync is on. The manufacturer value is cast to
            // the RAMLed enum, and each recognised value maps to its own ExtLedDev kind under the
            // Ram category.
            if (this.bSyncRAM)
            {
                bool bAddRam = true;
                switch ((RAMLed.RAM_Manufacturer)this.ram_led_obj.Manufacturer)
                {
                    case RAMLed.RAM_Manufacturer.Kingston:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Kingston_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Corsair:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Corsair_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Corsair_V2:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Corsair_RAM_V2, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Apacer:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Apacer_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Micron:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Micron_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.DDR_Use_IT8295:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.DDR_USE_IT8295, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.SELTEVIA_DDR_Use_IT8295:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_DDR_USE_IT8295, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.SELTEVIA_DDR_Use_IT8295_V2:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_DDR_V2, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.ENE_TECH:
                        lstExtLedDev.Add(
                                new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Ene_Tech, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Patriot:
                        lstExtLedDev.Add(
                            new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Patriot_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Ballistix:
                        lstExtLedDev.Add(
                            new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Ballistix_RAM, ExtLedDevCategory.Ram));
                        break;
                    case RAMLed.RAM_Manufacturer.Galax:
                        lstExtLedDev.Add(
                            new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Galax_RAM, ExtLedDevCategory.Ram));
                        break;
                    // An unrecognised manufacturer adds no entry, and bAddRam stays false so
                    // neither counter advances.
                    default:
                        bAddRam = false;
                        break;
                }

                // All RAM shares a single entry and takes one zone slot, whatever the module
                // count. For example, starting at 2, RAM takes slot 2 and the next device starts
                // at 3.
                if (bAddRam)
                {
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
            }

            //  Keyboard/Mouse divs follow ram
            if (fenrotor_ldev_obj != null)
            {
                // Each flag that reports the device as controllable adds one single-slot entry.
                // The keyboard is added before the mouse, so when both flags are true the mouse
                // gets the keyboard's index plus one.
                if (fenrotor_ldev_obj.KM780_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.FENROTOR_KM780, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (fenrotor_ldev_obj.MX780_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.FENROTOR_MX780, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
            }
            else
            {
                // Only this detection object logs when it is null. The other null checks below
                // skip their devices silently.
                LogFile.wrLog("[err_268]: fenrotor_ldev_obj is null", true);
            }

            // The ten flags are checked in a fixed order: six keyboard variants, then four mouse
            // variants. Each true flag adds one entry and one slot, so a device's index depends on
            // which earlier flags were true.
            if (cm_ldev_obj != null)
            {
                if (cm_ldev_obj.DEV_MKeys_L_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_L, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MKeys_S_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_S, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (cm_ldev_obj.DEV_MKeys_L_White_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_L_White, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MKeys_M_White_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_M_White, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MKeys_M_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_M, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MKeys_S_White_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MKeys_S_White, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (cm_ldev_obj.DEV_MMouse_L_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MMouse_L, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MMouse_S_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MMouse_S, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MMouse_520_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MM520, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cm_ldev_obj.DEV_MMouse_530_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GarleLix_DEV_MM530, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
            }

            // Same pattern for cr_ldev_obj: the keyboard entry comes first, then the mouse, each
            // taking one slot.
            if (cr_ldev_obj != null)
            {
                if (cr_ldev_obj.DEV_K08_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Creative_K08, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
                if (cr_ldev_obj.DEV_M04_CanControl)
                {
                    lstExtLedDev.Add(
                      new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Creative_M04, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }
            }

            // Both the null check and bCanControl must pass, and the device takes one slot under
            // the Case category.
            if (this.pcie_md2_card_ldev_obj != null && this.pcie_md2_card_ldev_obj.bCanControl == true)
            {
                lstExtLedDev.Add(
                    new ExtLedDevInfo(
                                iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.LiteOn_PCIeSSD, ExtLedDevCategory.Case));
                iExtLedDev_StartIdx++;
                this.divis_for_random++;
            }
            // The device is added only when pdmDisk exists and IsSupported is true, and it takes a
            // single slot.
            if (pdmDisk != null && pdmDisk.IsSupported == true)
            {
                lstExtLedDev.Add(
                    new ExtLedDevInfo(
                                iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.KLEVV_MDot2_SSD, ExtLedDevCategory.MDot2SSD));
                iExtLedDev_StartIdx++;
                this.divis_for_random++;
            }

            // The fan box is added only when uConnected is exactly 0. Its start index is saved in
            // FanBox_StartIdx so later code can address its zone block.
            if (this.fanboxObj != null && this.fanboxObj.uConnected == 0)
            {
                this.FanBox_StartIdx = iExtLedDev_StartIdx;
                lstExtLedDev.Add(
                    new ExtLedDevInfo(
                                iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_FanBox, ExtLedDevCategory.FanBox));
                // The fan box reserves 16 consecutive slots but counts as one device. For example,
                // starting at 3, its slots are 3 through 18 and the next device starts at 19.
                iExtLedDev_StartIdx += 16;
                this.divis_for_random++;
            }

            // AOR_Monitor_StartIdx records where the first monitor's block begins, and each
            // monitor's block follows directly after the previous one.
            if (this.monitor_led_obj != null && this.monitor_led_obj.DevicesCount > 0)
            {
                //monitor多顆
                this.AOR_Monitor_StartIdx = iExtLedDev_StartIdx;
                // Each monitor entry advances the index by its own iMaxDivs. A model outside the
                // three handled cases falls through the switch, adding nothing and advancing
                // neither counter.
                for (int i = 0; i < this.monitor_led_obj.DevicesCount; i++)
                {
                    switch (this.monitor_led_obj.lstMonitor[i].mModel)
                    {
                        case LedDevsUseIT8295.MonitorModel.Inch_25:
                            lstExtLedDev.Add(
                              new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_Monitor_25, ExtLedDevCategory.Monitor));
                            // For example, two monitors with iMaxDivs of 4 and 6, starting at 19,
                            // occupy slots 19–22 and 23–28, and the next device starts at 29.
                            iExtLedDev_StartIdx += this.monitor_led_obj.lstMonitor[i].iMaxDivs;
                            this.divis_for_random++;
                            break;
                        case LedDevsUseIT8295.MonitorModel.Inch_27:
                            lstExtLedDev.Add(
                              new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_Monitor_Model_0, ExtLedDevCategory.Monitor));
                            iExtLedDev_StartIdx += this.monitor_led_obj.lstMonitor[i].iMaxDivs;
                            this.divis_for_random++;
                            break;
                        case LedDevsUseIT8295.MonitorModel.Curved_27:
                            lstExtLedDev.Add(
                              new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_CurvMonitor_27, ExtLedDevCategory.Monitor));
                            iExtLedDev_StartIdx += this.monitor_led_obj.lstMonitor[i].iMaxDivs;
                            this.divis_for_random++;
                            break;
                    }
                }
            }

            // This device needs bDevExist to be true, not just a non-null object, and it takes a
            // single slot.
            if (this.aor_md2_ssd != null && this.aor_md2_ssd.bDevExist == true)
            {
                lstExtLedDev.Add(
                    new ExtLedDevInfo(
                                iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_MDot2_SSD, ExtLedDevCategory.MDot2SSD));
                iExtLedDev_StartIdx++;
                this.divis_for_random++;
            }

            if (this.aor_pcie_ssd != null && this.aor_pcie_ssd.bDevExist == true)
            {
                lstExtLedDev.Add(
                    new ExtLedDevInfo(
                                iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.SELTEVIA_PCIe_SSD, ExtLedDevCategory.PCIeSSD));
                iExtLedDev_StartIdx++;
                this.divis_for_random++;
            }

            // One entry covers the dongle whenever iDevicesCount is positive, and it takes one
            // slot however many devices are behind it.
            if (this.gb_usb_dongle != null && this.gb_usb_dongle.iDevicesCount > 0)
            {
                lstExtLedDev.Add(
                  new ExtLedDevInfo(iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_LedDongle, ExtLedDevCategory.UsbDongle));
                iExtLedDev_StartIdx++;
                this.divis_for_random++;
            }

            // Everything from here to the end of the block, including VGA sync, depends on
            // gb_led_periphs. When it is null, none of these devices or the VGA card get entries.
            if (gb_led_periphs != null)
            {
                if (gb_led_periphs.b1070IXEB_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_1070IXEB, ExtLedDevCategory.GamingBox));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.b1080IXEB_CanCtrl)
                {
                    lstExtLedDev.Add(
                       new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_1080IXEB, ExtLedDevCategory.GamingBox));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXC300W_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Case_XC300W, ExtLedDevCategory.Case));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXC700W_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Case_XC700W, ExtLedDevCategory.Case));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bAC300W_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Case_AC300W, ExtLedDevCategory.Case));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bATC700_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.CpuCooler_ATC700, ExtLedDevCategory.CpuCooler));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXTC700_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.CpuCooler_XTC700, ExtLedDevCategory.CpuCooler));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXH300_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Headphone_XH300, ExtLedDevCategory.Headphone));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bH5_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Headphone_SELTEVIA_H5, ExtLedDevCategory.Headphone));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXK700_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_XK700, ExtLedDevCategory.Keyboard));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK7_104K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K7_104K, ExtLedDevCategory.Keyboard));
                    // These keyboard variants each record their own start index and reserve 44 * 3
                    // = 132 slots. For example, starting at 40, one keyboard spans 40–171 and the
                    // next device starts at 172.
                    this.AOR_K_K7_104K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK7_105K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K7_105K, ExtLedDevCategory.Keyboard));
                    this.AOR_K_K7_105K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK7_106K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K7_106K, ExtLedDevCategory.Keyboard));
                    this.AOR_K_K7_106K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK7_109K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K7_109K, ExtLedDevCategory.Keyboard));
                    this.AOR_K_K7_109K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK9_104K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K9_104K, ExtLedDevCategory.Keyboard));
                    this.AOR_K_K9_104K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bK9_105K_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Keyboard_SELTEVIA_K9_105K, ExtLedDevCategory.Keyboard));
                    this.AOR_K_K9_105K_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 44 * 3;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bXM300_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Mouse_XM300, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bM2_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Mouse_SELTEVIA_M2, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bM3_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Mouse_SELTEVIA_M3, ExtLedDevCategory.Mouse));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bLEDPAD_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.LedPad_P7, ExtLedDevCategory.LedPad));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bVGA_NVLINK_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_NVLINK, ExtLedDevCategory.VGA_Bridge));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bM4_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Mouse_SELTEVIA_M4, ExtLedDevCategory.Mouse));
                    this.AOR_M_M4_StartIdx = iExtLedDev_StartIdx;
                    // The saved AOR_M_M4_StartIdx lets later code reach this mouse's block, which
                    // is seven slots wide.
                    iExtLedDev_StartIdx+=7; // M4只有7個zone
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bM5_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Mouse_SELTEVIA_M5, ExtLedDevCategory.Mouse));
                    this.AOR_M_M5_StartIdx = iExtLedDev_StartIdx;
                    // This mouse records its start in AOR_M_M5_StartIdx and reserves 23 slots.
                    iExtLedDev_StartIdx+=23;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bAC300W_LITE_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.Case_AC300LITE, ExtLedDevCategory.Case));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bATC800_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.CpuCooler_ATC800, ExtLedDevCategory.CpuCooler));
                    this.AOR_X_ATC800_StartIdx = iExtLedDev_StartIdx;
                    // This cooler records its start in AOR_X_ATC800_StartIdx and reserves 9 slots.
                    iExtLedDev_StartIdx += 9;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bGamingBox_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_GamingBox, ExtLedDevCategory.GamingBox));
                    iExtLedDev_StartIdx++;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.bAIO_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_AIO, ExtLedDevCategory.WaterCoolingFan));
                    this.AOR_X_AIO_StartIdx = iExtLedDev_StartIdx;
                    // This device records its start in AOR_X_AIO_StartIdx and reserves 8 slots.
                    // The device after it records its start in AOR_X_208TIXEB_StartIdx and also
                    // takes 8.
                    iExtLedDev_StartIdx += 8;
                    this.divis_for_random++;
                }

                if (gb_led_periphs.b208TIXEB_CanCtrl)
                {
                    lstExtLedDev.Add(
                        new ExtLedDevInfo(
                                    iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_208TIXEB, ExtLedDevCategory.GamingBox));
                    this.AOR_X_208TIXEB_StartIdx = iExtLedDev_StartIdx;
                    iExtLedDev_StartIdx += 8;
                    this.divis_for_random++;
                }

                // The graphics card is appended last, so its block always sits at the top of the
                // index space, just below iMaxDivis.
                if (this.bSyncVGA == true)
                {
                    // N20_StartIdx is set from bIsN20Vga before the switch runs. It therefore
                    // holds this position even if GraphicsType falls into a case that does not set
                    // N20_Max_Div.
                    if (gb_led_periphs.bIsN20Vga == true)
                    {
                        N20_StartIdx = iExtLedDev_StartIdx;
                    }

                    // The switch on GraphicsType picks the card kind and its zone width. The four
                    // N20 kinds reserve 26, 26, 19 or 2 slots and store that width in N20_Max_Div,
                    // while the remaining kinds take one slot each.
                    switch (gb_led_periphs.GraphicsType)
                    {
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_N20_FAN, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx += 26;
                            // For example, with N20_StartIdx at 200, this kind spans slots 200–225
                            // and iMaxDivis ends at 226 if nothing else follows.
                            N20_Max_Div = 26;
                            this.divis_for_random++;
                            break;
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_N20_FAN_NO_BK:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_N20_FAN_NO_BK, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx += 26;
                            N20_Max_Div = 26;
                            this.divis_for_random++;
                            break;
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_N20_WC:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_N20_WC, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx += 19;
                            N20_Max_Div = 19;
                            this.divis_for_random++;
                            break;
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_N20_WO:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_N20_WO, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx += 2;
                            N20_Max_Div = 2;
                            this.divis_for_random++;
                            break;
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_N166:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.VGA_N166, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx++;
                            this.divis_for_random++;
                            break;
                        case GBPeripheralsLedAPI.GB_LED_PERIPHERALS.DEVICE_VGA_2FAN:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_VGACard2Fan, ExtLedDevCategory.VgaCard2Fan));
                            iExtLedDev_StartIdx++;
                            this.divis_for_random++;
                            break;
                        // Any GraphicsType not listed still adds a card entry, as the generic
                        // VgaCard kind with one slot. So with VGA sync on, a card entry is always
                        // added.
                        default:
                            lstExtLedDev.Add(
                                new ExtLedDevInfo(
                                            iExtLedDev_StartIdx, this.divis_for_random, ExtLedDev.GB_VGACard, ExtLedDevCategory.VgaCard));
                            iExtLedDev_StartIdx++;
                            this.divis_for_random++;
                            break;
                    }
                }
            }
            else
            {
                // The graphics card is also skipped on this path, because the VGA sync block is
                // nested inside the non-null branch.
                LogFile.wrLog("[err_258]: gb_led_periphs is null", true);
            }

            // The final start index equals one past the last used slot, so iMaxDivis counts
            // onboard and external slots together. For example, onboard 2 + RAM 1 + fan box 16
            // gives 19.
            this.iMaxDivis = iExtLedDev_StartIdx;
        }

        /*讀取mcu async mode timing 值 20140429*/
        private void GetVgaTimingData(string vga_chip)
        {
            //make sure vdt file exist
            if (File.Exists(this.vga_timing_xml) == false)
            {
                // A missing file leaves the LED_V4.MCU VGA speed arrays untouched and only logs.
                LogFile.wrLog("[msg597]: vdt.xml is not found.", true);
                return;
            }

            //make sure mcu number
            if (NumOfMcu < 1)
            {
                // The XPath needs an mcu_N element with N at least 1, so with no MCUs nothing is
                // read.
                LogFile.wrLog("[msg598]: NumOfMcu < 1", true);
                return;
            }

            // Reads two nodes, breath_timing and flash_timing, under html/chip/mcu_N, with
            // attributes fast, normal and slow stored at indices 0, 1 and 2. For example, chip "x"
            // with NumOfMcu 2 reads html/x/mcu_2/breath_timing.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            string xpath;
            System.Xml.XmlElement ele;
            string attri;
            int iValue;
            try
            {
                // breath mode
                doc.Load(this.vga_timing_xml);
                xpath = String.Format("html/{0}/mcu_{1}/breath_timing", vga_chip, NumOfMcu);
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                // GetAttribute returns an empty string for an absent attribute, and StrToInt turns
                // that or any non-integer text into 0. A missing attribute therefore stores 0
                // rather than failing.
                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                // BreathSpeedWithVga is reached through the type name, so the value is shared by
                // everything that reads LED_V4.MCU, not held per instance.
                LED_V4.MCU.BreathSpeedWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                LED_V4.MCU.BreathSpeedWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                LED_V4.MCU.BreathSpeedWithVga[2] = iValue;

                // flash mode
                xpath = String.Format("html/{0}/mcu_{1}/flash_timing", vga_chip, NumOfMcu);
                // If either XPath matches nothing, SelectSingleNode returns null and the following
                // GetAttribute throws. The catch then logs it, and values already stored before
                // that point remain written.
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                LED_V4.MCU.FlashSpeedWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                LED_V4.MCU.FlashSpeedWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                LED_V4.MCU.FlashSpeedWithVga[2] = iValue;


            }
            catch (Exception ex)
            {
                // Load, XPath and cast errors all end here. The method never rethrows, so callers
                // cannot tell a partial read from a complete one.
                LogFile.wrLog(String.Format("[ex495]: GetVgaTimingData() exception, {0}", ex.Message), true);
            }

        }

        // 20140425 讀取設定檔設定mcu start delay
        private void GetVgaStartDelay()
        {
            //make sure vdt file exist
            if (File.Exists(this.vga_timing_xml) == false)
            {
                // Same file check as the timing reader. Unlike that method, NumOfMcu is not
                // checked here, and the chip comes from the vgaChip field instead of a parameter.
                LogFile.wrLog("[msg597]: vdt.xml is not found.", true);
                return;
            }

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            string xpath;
            System.Xml.XmlElement ele;
            string attri;
            int iValue;
            try
            {
                // Five nodes are read in order: breath, flash, auto, csp breath and csp flash
                // start delays, each with fast, normal and slow mapped to indices 0, 1 and 2.
                doc.Load(this.vga_timing_xml);
                //breath
                xpath = String.Format("html/{0}/mcu_{1}/breath_start_delay", this.vgaChip, NumOfMcu);
                // Each node is fetched independently, so a missing later node only stops the reads
                // after it. The earlier arrays keep their newly loaded values.
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                BreathSDWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                BreathSDWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                BreathSDWithVga[2] = iValue;

                // flash
                xpath = String.Format("html/{0}/mcu_{1}/flash_start_delay", this.vgaChip, NumOfMcu);
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                FlashSDWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                FlashSDWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                FlashSDWithVga[2] = iValue;

                //auto
                xpath = String.Format("html/{0}/mcu_{1}/auto_start_delay", this.vgaChip, NumOfMcu);
                // Auto start delays fill AutoSDWithVga with the same index order as the other
                // arrays.
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);
                // fast
                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                AutoSDWithVga[0] = iValue;

                // normal
                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                AutoSDWithVga[1] = iValue;

                // slow
                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                AutoSDWithVga[2] = iValue;


                //csp breath
                xpath = String.Format("html/{0}/mcu_{1}/csp_breath_start_delay", this.vgaChip, NumOfMcu);
                // The csp_ nodes fill separate csp_ arrays and use the same fast, normal and slow
                // layout.
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                csp_BreathSDWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                csp_BreathSDWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                csp_BreathSDWithVga[2] = iValue;

                // csp flash
                xpath = String.Format("html/{0}/mcu_{1}/csp_flash_start_delay", this.vgaChip, NumOfMcu);
                ele = (System.Xml.XmlElement)doc.SelectSingleNode(xpath);

                attri = ele.GetAttribute("fast");
                iValue = StrToInt(attri);
                csp_FlashSDWithVga[0] = iValue;

                attri = ele.GetAttribute("normal");
                iValue = StrToInt(attri);
                csp_FlashSDWithVga[1] = iValue;

                attri = ele.GetAttribute("slow");
                iValue = StrToInt(attri);
                csp_FlashSDWithVga[2] = iValue;


            }
            catch (Exception ex)
            {
                // Any failure, including a null node, is logged with this tag and swallowed. The
                // arrays not yet reached keep their previous contents.
                LogFile.wrLog(String.Format("[ex436]: GetVgaStartDelay() exception, {0}", ex.Message), true);
            }

        }
        /// <summary>
        /// Converts text to int and returns 0 on any parse failure. For example, "120" gives 120,
        /// while "1.5", "abc", null, or text beyond Int32 range all give 0, so a stored 0 cannot be
        /// told apart from a failed parse.
        /// </summary>
        private int StrToInt(string str)
        {
            int iValue = 0;
            // TryParse uses the current culture's number format and accepts only integer text,
            // optionally with surrounding whitespace and a sign.
            bool bDone = int.TryParse(str, out iValue);
            if (bDone == true)
            {
                return iValue;
            }

            return 0;
        }

        /// <summary>
        /// Writes fixed default speeds to the three registers and fills the matching LED_V4.MCU
        /// arrays. It then loads pin-header defaults when pin headers exist.
        /// </summary>
        private void SaveDefault()
        {
            uint iRtnCode = 0;
            LED_V4.MCU McuInfo;
            int BSPValue = -1;
            int FSPValue = -1;
            int AutoValue = -1;

            // With no MCUs in lstMcu the method stops before touching any register or array.
            if (lstMcu.Count == 0)
                return;

            McuInfo = lstMcu[0];

            // The breath base is 240, written to DT1R. The array becomes half, base and double:
            // 120, 240 and 480.
            BSPValue = 240;
            if (iRtnCode == 0)
            {
                SetRegVal("DT1R", BSPValue);
                // The triple order is [base/2, base, base*2]. LoadDefault rebuilds these arrays
                // with the same formula from the register values, so the two methods agree as long
                // as the registers hold these defaults.
                LED_V4.MCU.BreathSpeed[0] = BSPValue / 2;
                LED_V4.MCU.BreathSpeed[1] = BSPValue;
                LED_V4.MCU.BreathSpeed[2] = BSPValue * 2;
            }

            FSPValue = 8192;
            if (iRtnCode == 0)
            {
                // The flash base is 8192, written to DT2R, giving 4096, 8192 and 16384.
                SetRegVal("DT2R", FSPValue);
                LED_V4.MCU.FlashSpeed[0] = FSPValue / 2;
                LED_V4.MCU.FlashSpeed[1] = FSPValue;
                LED_V4.MCU.FlashSpeed[2] = FSPValue * 2;
            }

            // The auto base is 53, written to DT3R. Integer division makes index 0 equal 26, not
            // 26.5, so the triple is 26, 53 and 106.
            AutoValue = 53;
            if (iRtnCode == 0)
            {
                SetRegVal("DT3R", AutoValue);
                LED_V4.MCU.AutoSpeed[0] = AutoValue / 2;
                LED_V4.MCU.AutoSpeed[1] = AutoValue;
                LED_V4.MCU.AutoSpeed[2] = AutoValue * 2;
            }
            // GetDefPinHeader runs only when NumOfPH is at least 1. With no pin headers, only the
            // three registers and speed arrays are set.
            if (NumOfPH < 1)
                return;
            GetDefPinHeader();
        }

        /// <summary>
        /// 讀取預設值
        /// </summary>
        private void LoadDefault()
        {
            // Reads DT1R, DT2R and DT3R back from register storage and rebuilds the three
            // LED_V4.MCU speed triples. Each register is handled on its own, so one failed read
            // does not stop the others.
            uint iRtnCode = 0;
            object oValue = new object();
            int BSPValue = -1;
            int FSPValue = -1;
            int AutoValue = -1;

            //讀取各寄存器值
            iRtnCode = GetRegVal("DT1R", ref oValue);
            // A nonzero return code skips the update, leaving that speed array with whatever it
            // held before.
            if (iRtnCode == 0)
            {
                // The unboxing cast only succeeds if GetRegVal stored a boxed int in oValue. A
                // stored value of 240, for example, yields 120, 240 and 480.
                BSPValue = (int)oValue;
                LED_V4.MCU.BreathSpeed[0] = BSPValue / 2;
                LED_V4.MCU.BreathSpeed[1] = BSPValue;
                LED_V4.MCU.BreathSpeed[2] = BSPValue * 2;
            }

            iRtnCode = GetRegVal("DT2R", ref oValue);
            if (iRtnCode == 0)
            {
                FSPValue = (int)oValue;
                LED_V4.MCU.FlashSpeed[0] = FSPValue / 2;
                LED_V4.MCU.FlashSpeed[1] = FSPValue;
                LED_V4.MCU.FlashSpeed[2] = FSPValue * 2;
            }

            iRtnCode = GetRegVal("DT3R", ref oValue);
            if (iRtnCode == 0)
            {
                AutoValue = (int)oValue;
                LED_V4.MCU.AutoSpeed[0] = AutoValue / 2;
                LED_V4.MCU.AutoSpeed[1] = AutoValue;
                LED_V4.MCU.AutoSpeed[2] = AutoValue * 2;
            }

            // Pin-header defaults are loaded last, whatever the register reads returned, and
            // unlike SaveDefault there is no NumOfPH check here.
            iRtnCode = LoadDefPinHeader();
        }

        
    }


    #endregion

    
}
