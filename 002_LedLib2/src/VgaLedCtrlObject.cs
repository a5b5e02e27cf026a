/*
 * Controls graphics-card LEDs by exchanging a VGA_SETTING record with the separate
 * GvLedServices.exe process. The record lives in a named memory-mapped file guarded by a named
 * mutex. The constructor makes sure the service runs, opens its mutex and reads the current
 * settings; if any step fails, bInitSuc is false and every setter returns ERROR_INVALID_OPERATION.
 * Setters stage changes in the local vSettng copy and record the pending action in vAction under
 * vlock. ApplySetting then waits until the shared nLedCmd is 0, sets nLedCmd to 2 and writes the
 * whole record back.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Drawing;

namespace LedLib2
{
    public class VgaLedCtrlObject
    {
        private string CurrentPath1 = "";

        private string svcExe = "";
        private string vgaModelExe = "VgaModel.exe";

        /// <summary>
        /// Both names must match the ones the service uses; this class only opens the mutex and the
        /// mapping and never creates them.
        /// </summary>
        private const string ShrMemName = "SHR_FOR_VGA_LEDSERVICE_NORRANO";
        private const string mtxName = "MUTEX_FOR_VGA_LEDSERVICE_NORRANO";
        private Mutex vgaMutex;
        /// <summary>
        /// Bare process name, without extension, as GetProcessesByName expects; used both to detect
        /// the service and to kill it in the finalizer.
        /// </summary>
        private const string vgaSvcName = "GvLedServices";

        public VLED_TYPE iVLedType { get; private set; }
        public int iGpuCount { get; private set; }
        public int iCurSpeed { get; set; }
        public VLED_STYLE CurrentMode { get; private set; }
        public string VgaModelName { get; private set; }

        /// <summary>
        /// Local copy of the shared record: setters change fields here, and ApplySetting writes it
        /// back as a whole.
        /// </summary>
        private VGA_SETTING vSettng = new VGA_SETTING();
        /// <summary>
        /// Pending action for ApplySetting. NoAction and Condition make ApplySetting return false
        /// without writing, and a successful write resets it to NoAction.
        /// </summary>
        private VLED_STYLE vAction = VLED_STYLE.NoAction;

        /// <summary>
        /// Serializes the setters so two threads cannot interleave reloading, staging and applying
        /// on vSettng.
        /// </summary>
        private object vlock = new Object();

        internal const uint ERROR_SUCCESS = 0;
        internal const uint ERROR_INVALID_OPERATION = 0x10dd;

        public bool bInitSuc { get; private set; }

        public VgaLedCtrlObject()
        {
            bInitSuc = true;

            // Get current path
            Assembly exe = System.Reflection.Assembly.GetExecutingAssembly();
            CurrentPath1 = exe.Location;

            // Keeps the directory of the running assembly including its trailing backslash. A
            // location ending in \bin\LedLib2.dll gives \bin\, so svcExe becomes
            // \bin\GvLedServices.exe and vgaModelExe becomes \bin\VgaModel.exe.
            int index = CurrentPath1.LastIndexOf('\\');
            CurrentPath1 = CurrentPath1.Substring(0, index + 1);
            svcExe = CurrentPath1 + "GvLedServices.exe";

            vgaModelExe = vgaModelExe.Insert(0, CurrentPath1);

            // Runs first because it can launch the service, while the mutex and shared memory used
            // next are only opened here.
            bool bExist = ChkVgaServiceExist();
            if (bExist != true)
            {
                bInitSuc = false;
                LogFile.wrLog("[err_112]: VgaLedCtrlObject(), VGA control Service not exist.", true);
                return;
            }

            // TryOpenExisting fails when no process has created the mutex, leaving vgaMutex null;
            // bInitSuc false then keeps every setter from reaching code that would use it.
            bool bRet = Mutex.TryOpenExisting(mtxName, out vgaMutex);
            if (bRet != true)
            {
                bInitSuc = false;
                LogFile.wrLog("[err_113]: VgaLedCtrlObject(), Open VGA mutex fail.", true);
                return;
            }

            bRet = GetMemMapData(ref vSettng);
            if (bRet != true)
            {
                bInitSuc = false;
                LogFile.wrLog("[err_114]: VgaLedCtrlObject(), GetMemMapData() fail.", true);
                return;
            }

            iVLedType = (VLED_TYPE)vSettng.nLedType;
            iGpuCount = vSettng.nGpuCount;
            iCurSpeed = vSettng.nSpeed;

            // The model name is fetched only for LED types at or above VLED_DUAL_COLOR; otherwise
            // VgaModelName stays null.
            if (iVLedType >= VLED_TYPE.VLED_DUAL_COLOR)
            {
                VgaModelName = GetVgaModelName();
            }
        }

        /// <summary>
        /// On finalization every process with the service's name is killed, including one that was
        /// already running before this object was created.
        /// </summary>
        ~VgaLedCtrlObject()
        {
            LogFile.wrLog("VgaLedCtrlObject destructor is called.", false);

            System.Diagnostics.Process[] ps;
            ps = System.Diagnostics.Process.GetProcessesByName(vgaSvcName);
            foreach (System.Diagnostics.Process p in ps)
            {
                p.Kill();
            }
        }

        /// <summary>
        /// Stages a mode without reloading shared memory, so it builds on whatever vSettng last
        /// held. Off clears bOn, Auto sets bRandom with style 0, and any other style is stored as
        /// its enum value. A speed is taken only when it is 1 to 10, so the default -1 or a 0 keeps
        /// the stored speed. Nothing reaches the service unless bApplyNow is true or ApplySetting
        /// is called later.
        /// </summary>
        public uint SetVLedMode(int iVCard, VLED_STYLE vStyle, int iSpeed = -1, bool bApplyNow = false)
        {
            lock (vlock)
            {
                uint ret = ERROR_SUCCESS;

                if (bInitSuc == false || vSettng.nLedType < 2)
                {
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.2.16] Check if VGA Card is not in detail.
                if (iVCard < -1 || iVCard >= vSettng.nGpuCount)
                {
                    // Card -1 and 0 to nGpuCount-1 pass this check; with two GPUs, -2 or 2 lands
                    // here, which also drops any pending action.
                    vAction = VLED_STYLE.NoAction;
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.2.16] Update VGA card number by command "GPU Choose".
                vSettng.nSelectCard = iVCard;

                // [1.0.1.21] must be VGA dual-color LED type
                CurrentMode = vStyle;
                if (vStyle == VLED_STYLE.Off)
                {
                    vSettng.bOn = false;
                    vAction = VLED_STYLE.Off;
                }
                else  // not VLED_STYLE.Off
                {
                    vSettng.bOn = true;
                    if (iSpeed != -1 && iSpeed > 0 && iSpeed < 11)
                    {
                        vSettng.nSpeed = iSpeed;
                    }

                    if (vStyle == VLED_STYLE.Auto)
                    {
                        vSettng.bRandom = true;
                        vSettng.nStyle = 0;
                        vAction = VLED_STYLE.Auto;
                    }
                    else
                    {
                        vSettng.bRandom = false;
                        vSettng.nStyle = (int)vStyle;
                        vAction = vStyle;
                    }
                }

                // [1.0.1.21] update the latest setting.
                // [1.0.2.89] if we move this line to front of AmbienceView.SetLedSetting(), we call ApplySetting() first.
                if (bApplyNow == true)
                {
                    ApplySetting();
                }

                return ret;
            }
        }

        /// <summary>
        /// Stores the color as Color.ToArgb, with alpha in the top byte, so opaque red becomes
        /// 0xFFFF0000. ApplyNow defaults to true, so the color is sent at once unless the caller
        /// defers it.
        /// </summary>
        public uint SetVLedColor(int iVCard, System.Drawing.Color _color, bool ApplyNow = true)
        {
            lock (vlock)
            {
                uint ret = ERROR_SUCCESS;
                // Polling budget: up to 10 extra reads 100 ms apart, about one second, for the
                // shared nLedCmd to return to 0.
                int count = 10;

                // [1.0.1.61] fix bugfix
                if (bInitSuc == false || vSettng.nLedType < 2)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (iVCard < -1 || iVCard >= vSettng.nGpuCount)
                {
                    vAction = VLED_STYLE.NoAction;
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.2.16] Update VGA card number by command "GPU Choose".
                vSettng.nSelectCard = iVCard;

                bool bExist = ChkVgaServiceExist();
                if (bExist != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                // This reloads vSettng from shared memory, which overwrites any earlier unapplied
                // staged changes and the nSelectCard set just before, so the card is set again
                // after the wait.
                if (GetMemMapData(ref vSettng) != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                // A nonzero nLedCmd means the last command has not been taken yet; each pass
                // rereads the whole record into vSettng until the command clears or the budget
                // runs out.
                while (vSettng.nLedCmd != 0 && count > 0)
                {
                    Thread.Sleep(100);
                    GetMemMapData(ref vSettng);
                    count--;
                }

                if (vSettng.nLedCmd != 0)
                {
                    LogFile.wrLog("[err213]: SetVLedColor(), apply setting to VGA fail.", true);
                    return ERROR_INVALID_OPERATION;
                }

                vSettng.nSelectCard = iVCard;

                vSettng.uLedClr = (uint)(_color.ToArgb());
                vAction = VLED_STYLE.SetColor;

                if (ApplyNow == true)
                {
                    ApplySetting();
                }

                return ret;
            }
        }

        //  [1.0.1.61] add new method for VGA LED Brightness control
        public uint SetVLedBrightness(int iVCard, int iBrightness)
        {
            // Uses the same reload-and-wait sequence as SetVLedColor, then maps the level to
            // nRangeMax and always applies immediately, with no deferred option.
            lock (vlock)
            {
                uint ret = ERROR_SUCCESS;
                int count = 10;

                // [1.0.1.61] fix bugfix
                if (bInitSuc == false || vSettng.nLedType < 2)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (iVCard < -1 || iVCard >= vSettng.nGpuCount)
                {
                    vAction = VLED_STYLE.NoAction;
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.2.16] Update VGA card number by command "GPU Choose".
                vSettng.nSelectCard = iVCard;

                bool bExist = ChkVgaServiceExist();
                if (bExist != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (GetMemMapData(ref vSettng) != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                while (vSettng.nLedCmd != 0 && count > 0)
                {
                    Thread.Sleep(100);
                    GetMemMapData(ref vSettng);
                    count--;
                }

                if (vSettng.nLedCmd != 0)
                {
                    LogFile.wrLog("[err214]: SetVLedBrightness(), apply setting to VGA fail.", true);
                    return ERROR_INVALID_OPERATION;
                }

                vSettng.nSelectCard = iVCard;

                // Brightness Level
                switch (iBrightness)
                {
                    // Levels 0 to 3 map to 25, 50, 75 and 100 in nRangeMax, so level 2 gives 75.
                    // Any other level returns an error after the record has been reloaded and the
                    // card chosen, but before an action is staged.
                    case 0:
                        vSettng.nRangeMax = 25;
                        break;
                    case 1:
                        vSettng.nRangeMax = 50;
                        break;
                    case 2:
                        vSettng.nRangeMax = 75;
                        break;
                    case 3:
                        vSettng.nRangeMax = 100;
                        break;
                    default:
                        return ERROR_INVALID_OPERATION;
                }
                vAction = VLED_STYLE.SetColor;      // [1.0.2.7] fix to use SetColor instead of SetBriki
                ApplySetting();                     // [1.0.2.7] apply setting.

                return ret;
            }
        }


        public uint SetVLedSpeed(int iVCard, int iSpeed, bool ApplyNow = true)
        {
            lock (vlock)
            {
                uint ret = ERROR_SUCCESS;
                int count = 10;

                // Speed is range-checked before the init and card checks, so an out-of-range speed
                // is rejected without clearing a pending action.
                if (iSpeed < 1 || iSpeed > 10)
                {
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.1.61] fix bugfix
                if (bInitSuc == false || vSettng.nLedType < 2)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (iVCard < -1 || iVCard >= vSettng.nGpuCount)
                {
                    vAction = VLED_STYLE.NoAction;
                    return ERROR_INVALID_OPERATION;
                }

                // [1.0.2.16] Update VGA card number by command "GPU Choose".
                vSettng.nSelectCard = iVCard;

                bool bExist = ChkVgaServiceExist();
                if (bExist != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                if (GetMemMapData(ref vSettng) != true)
                {
                    return ERROR_INVALID_OPERATION;
                }

                while (vSettng.nLedCmd != 0 && count > 0)
                {
                    Thread.Sleep(100);
                    GetMemMapData(ref vSettng);
                    count--;
                }

                if (vSettng.nLedCmd != 0)
                {
                    return ERROR_INVALID_OPERATION;
                }

                vSettng.nSelectCard = iVCard;

                // [1.0.1.61] bugfix, enable SetSpeed only for Flashing, Breath and Beat.
                if (vSettng.nStyle < 1 && vSettng.nStyle > 3)
                {
                    return ERROR_INVALID_OPERATION;
                }

                vSettng.nSpeed = iSpeed;

                vAction = VLED_STYLE.SetSpeed;
                if (ApplyNow == true)
                {
                    ApplySetting();
                }

                return ret;
            }
        }

        /// <summary>
        /// Reads the shared record into a separate vNewSettng only to watch nLedCmd, so the staged
        /// vSettng survives the wait. It then writes all of vSettng with nLedCmd set, and a later
        /// apply waits until that field reads 0 again. With nothing pending it returns false
        /// without writing, so calling it twice in a row writes only once.
        /// </summary>
        public bool ApplySetting()
        {
            bool bSuc = true;
            VGA_SETTING vNewSettng = new VGA_SETTING();

            int count = 10;

            if (bInitSuc == false || vSettng.nLedType < 2)
            {
                return false;
            }

            if (vAction == VLED_STYLE.Condition || vAction == VLED_STYLE.NoAction)
            {
                return false;
            }

            bool bExist = ChkVgaServiceExist();
            if (bExist != true)
            {
                return false;
            }

            if (GetMemMapData(ref vNewSettng) != true)
            {
                return false;
            }

            while (vNewSettng.nLedCmd != 0 && count > 0)
            {
                Thread.Sleep(100);
                GetMemMapData(ref vNewSettng);
                count--;
            }

            if (vNewSettng.nLedCmd != 0)
            {
                LogFile.wrLog("[err215]: Apply setting to VGA fail.", true);
                return false;
            }

            // Set on the local copy just before the write, so the record the service reads carries
            // the command together with the staged fields.
            vSettng.nLedCmd = 2;        // action == DO_LED_ACTION

            try
            {
                using (var mmFile = MemoryMappedFile.OpenExisting(ShrMemName, MemoryMappedFileRights.ReadWrite))
                {
                    // The mutex is held only around the view write, the same lock GetMemMapData
                    // takes around its read.
                    vgaMutex.WaitOne();

                    using (MemoryMappedViewAccessor accessor = mmFile.CreateViewAccessor())
                    {
                        accessor.Write(0, ref vSettng);
                    }
                    vgaMutex.ReleaseMutex();
                }

                // Cleared only after a successful write; if the write throws, the action stays
                // pending and a later ApplySetting tries again.
                vAction = VLED_STYLE.NoAction;
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex414]: VGA ApplySetting() fail, " + ex.Message, true);
                bSuc = false;
            }

            return bSuc;
        }


        /// <summary>
        /// Returns true at once when the service is already running. Otherwise it starts svcExe
        /// without waiting and sleeps 2 seconds. Because LaunchAndWait only sets res when starting
        /// throws, this method returns false only when Process.Start fails.
        /// </summary>
        private bool ChkVgaServiceExist()
        {
            bool bRet = false;
            int res = 0;

            bRet = ProcessExist(vgaSvcName);

            if (bRet == false)
            {
                LaunchAndWait(svcExe, "", ref res, false);
                Thread.Sleep(2000);

                if (res != 0)
                {
                    LogFile.wrLog("[err_325]: Lanuch GvLedServices.exe fail.", true);
                    return false;
                }

                return true;
            }

            return true;
        }

        private bool ProcessExist(string pName)
        {
            Process[] processes = Process.GetProcessesByName(pName);
            if (processes.Length > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// With bWait false, iRes is left unchanged unless starting throws, in which case it
        /// becomes 1; with bWait true it receives the exit code. The return value is
        /// Process.Start's result, or false on exception.
        /// </summary>
        private bool LaunchAndWait(String Exe, String strCmd, ref int iRes, bool bWait = true)
        {
            bool res = true;
            Process p = new Process();

            ProcessStartInfo pfi = new ProcessStartInfo();
            pfi.FileName = Exe;
            pfi.Arguments = strCmd;
            pfi.CreateNoWindow = true;
            pfi.UseShellExecute = true;
            pfi.WindowStyle = ProcessWindowStyle.Hidden;

            p.StartInfo = pfi;

            try
            {
                res = p.Start();
                if (bWait == true)
                {
                    p.WaitForExit();
                    iRes = p.ExitCode;
                }

            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex74]: " + ex.Message, true);

                res = false;
                iRes = 1;
            }

            p.Close();

            return res;
        }

        /// <summary>
        /// Copies the whole shared record into _vs while holding the named mutex. On any exception,
        /// such as the mapping not existing, it logs and returns false.
        /// </summary>
        private bool GetMemMapData(ref VGA_SETTING _vs)
        {
            bool bSuc = true;

            try
            {
                using (var mmFile = MemoryMappedFile.OpenExisting(ShrMemName, MemoryMappedFileRights.ReadWrite))
                {
                    vgaMutex.WaitOne();

                    using (MemoryMappedViewAccessor accessor = mmFile.CreateViewAccessor())
                    {
                        accessor.Read<VGA_SETTING>(0, out _vs);
                    }
                    vgaMutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("[ex107]: GetMemMapData() fail, " + ex.Message, true);
                bSuc = false;
            }

            return bSuc;
        }

        // [1.0.2.16] It can be speeded up by VGA_SETTING
        private string GetVgaModelName()
        {
            // Runs VgaModel.exe with argument 0 and returns its whole standard output as the model
            // name; a nonzero exit code or any exception gives an empty string.
            Int32 result = 0;
            String strOut = "";
            Process p = new Process();

            ProcessStartInfo pfi = new ProcessStartInfo();
            pfi.FileName = vgaModelExe;
            pfi.Arguments = "0";
            pfi.CreateNoWindow = true;
            pfi.UseShellExecute = false;
            pfi.RedirectStandardOutput = true;

            p.StartInfo = pfi;

            try
            {
                p.Start();

                // Output is read to the end before WaitForExit, so the child cannot block on a
                // full output pipe while this thread waits for it to exit.
                using (StreamReader reader = p.StandardOutput)
                {
                    strOut = reader.ReadToEnd();
                }

                p.WaitForExit();
                result = p.ExitCode;

                if (result != ERROR_SUCCESS)
                {
                    LogFile.wrLog("[err483]: Launch VgaModel.exe fail.", true);
                    strOut = "";
                }
            }
            catch (Exception ex)
            {
                LogFile.wrLog("ex574]: Get VGA card model name fail, " + ex, true);
                strOut = "";
            }

            p.Close();

            // Do NOT trim VGA_StrOut, it should kept spaces at front and back.
            return strOut;
        }
    }
}
