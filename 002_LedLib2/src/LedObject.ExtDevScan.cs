using System;
using LedLib2.IT8297;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.TalmeLin;
using LedLib2.ZalleRaLedDevice;
using LedLib2.GarleLixLedDevice;
using LedLib2.BrinoNo;
using LedLib2.LedDevsUseIT8295;
using LedLib2.LedDevsUseIT8232;

namespace LedLib2
{
    public partial class LedObject
    {
        /// <summary>
        /// The external LED devices part of ScanPeripherals. The four vendor groups and the GB
        /// peripherals SDK are created on every board, since each one keeps watching its own
        /// devices and tells its connect state through its notify event. The fan box, the
        /// monitors, the USB dongle, the SSDs and the PCIe M.2 card are kept only when they answer.
        /// At the end the external divisions are assigned from what was found.
        /// </summary>
        private void ScanExtLedDevs()
        {
            try
            {
                gb_led_periphs = new GBLedPeripherals();
                gb_led_periphs.LPeriphsConntNotify += GbLPphsChanged;
                gb_led_periphs.Initial();
                // the graphics card's LEDs go through its LED service once the SDK reports a card
                if (gb_led_periphs.bVGA_CanCtrl)
                {
                    vgaObj = new VgaLedCtrlObject();
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex801]: ScanExtLedDevs(), GBLedPeripherals, " + ex.Message, true);
            }

            try
            {
                gb_ldev_obj = new GBLedDevCtrlObject();
                gb_ldev_obj.LDevConntNotify += GbLDevChanged;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex802]: ScanExtLedDevs(), GBLedDevCtrlObject, " + ex.Message, true);
            }

            try
            {
                fenrotor_ldev_obj = new FENROTORLedDevCtrlObject();
                fenrotor_ldev_obj.GLDevConntNotify += FenrotorLDevChanged;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex803]: ScanExtLedDevs(), FENROTORLedDevCtrlObject, " + ex.Message, true);
            }

            try
            {
                cm_ldev_obj = new CMLedDevCtrlObject();
                cm_ldev_obj.CmLDevConntNotify += CmLDevChanged;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex804]: ScanExtLedDevs(), CMLedDevCtrlObject, " + ex.Message, true);
            }

            try
            {
                cr_ldev_obj = new CRLedDevCtrlObject();
                cr_ldev_obj.CrLDevConntNotify += CrLDevChanged;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex805]: ScanExtLedDevs(), CRLedDevCtrlObject, " + ex.Message, true);
            }

            try
            {
                // The fan box is an IT8297 on USB like the board's own; boards without one have
                // not opened those devices yet.
                if (cdevlist == null)
                {
                    Connect_To_IT8297();
                }
                int hFanBox = Get97Handle(McuOnDevice.LEDBox);
                if (hFanBox != -1)
                {
                    fanboxObj = new LEDBox_8297(hFanBox, MyReportLength[hFanBox].FeatureLength, LedIdv4, MB_Id, CurrentPath);
                }

                monitor_led_obj = new SelteviaMonitorCollection(CurrentPath);
                monitor_led_obj.EnumrateDevices();
                if (monitor_led_obj.DevicesCount < 1)
                {
                    monitor_led_obj = null;
                }

                gb_usb_dongle = new LedUsbDongle.LedUsbDongle();
                if (gb_usb_dongle.iDevicesCount < 1)
                {
                    gb_usb_dongle = null;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex806]: ScanExtLedDevs(), USB LED devices, " + ex.Message, true);
            }

            try
            {
                aor_md2_ssd = new AOR_MDot2SSD(CurrentPath, m_Platform);
                if (!aor_md2_ssd.IdentifyDevice())
                {
                    aor_md2_ssd = null;
                }

                aor_pcie_ssd = new AOR_PCIeSSDCard(CurrentPath, m_Platform);
                if (!aor_pcie_ssd.IdentifyDevice())
                {
                    aor_pcie_ssd = null;
                }

                pcie_md2_card_ldev_obj = new PCIeMDot2Card(CurrentPath, Peripheral_Manufacturer.LiteOn.ToString(), uIT8295_FwVer);
                if (!pcie_md2_card_ldev_obj.bCanControl)
                {
                    pcie_md2_card_ldev_obj = null;
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex807]: ScanExtLedDevs(), SMBus LED devices, " + ex.Message, true);
            }

            AssignExtLedDev();
        }
    }
}
