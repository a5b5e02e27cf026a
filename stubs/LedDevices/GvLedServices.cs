// Stand-in for GvLedServices.exe, the graphics-card LED service that LedLib2.VgaLedCtrlObject talks
// to: the service publishes a VGA_SETTING block (LED type, GPU count, current setting) in the named
// shared memory SHR_FOR_VGA_LEDSERVICE_NORRANO, guarded by the named mutex
// MUTEX_FOR_VGA_LEDSERVICE_NORRANO, carries out each setting the library posts there (nLedCmd != 0)
// and clears nLedCmd. Mono keeps named shared memory and mutexes inside one process, so Start()
// serves them from the process that uses the library. The library also looks for a process named
// GvLedServices: Start() runs a placeholder of that name (a copy of sleep) until Stop().
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace LedLib2
{
    public static class GvLedServices
    {
        private static MemoryMappedFile shrMem;
        private static Mutex mtx;
        private static Thread worker;
        private static Process placeholder;
        private static volatile bool bRun;

        /// <summary>
        /// The settings the service carried out, in order.
        /// </summary>
        public static List<VGA_SETTING> Applied { get; private set; } = new List<VGA_SETTING>();

        public static void Start(VLED_TYPE ledType, int gpuCount)
        {
            Stop();
            Applied = new List<VGA_SETTING>();
            mtx = new Mutex(false, "MUTEX_FOR_VGA_LEDSERVICE_NORRANO");
            shrMem = MemoryMappedFile.CreateNew("SHR_FOR_VGA_LEDSERVICE_NORRANO", 4096);
            VGA_SETTING vs = new VGA_SETTING { bOn = true, nSpeed = 5, nSelectCard = -1, nLedType = (int)ledType, nGpuCount = gpuCount, nRangeMax = 100 };
            using (MemoryMappedViewAccessor acc = shrMem.CreateViewAccessor())
            {
                acc.Write(0, ref vs);
            }

            string dir = Path.Combine(Path.GetTempPath(), "GvLedServices-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "GvLedServices");
            File.Copy("/bin/sleep", exe, true);
            placeholder = Process.Start(new ProcessStartInfo(exe, "600") { UseShellExecute = false });

            bRun = true;
            worker = new Thread(Serve) { IsBackground = true };
            worker.Start();
        }

        public static void Stop()
        {
            bRun = false;
            if (worker != null) worker.Join();
            if (placeholder != null)
            {
                if (!placeholder.HasExited) placeholder.Kill();
                placeholder.WaitForExit();
                Directory.Delete(Path.GetDirectoryName(placeholder.StartInfo.FileName), true);
            }
            if (shrMem != null) shrMem.Dispose();
            if (mtx != null) mtx.Dispose();
            worker = null;
            placeholder = null;
            shrMem = null;
            mtx = null;
        }

        private static void Serve()
        {
            while (bRun)
            {
                mtx.WaitOne();
                using (MemoryMappedViewAccessor acc = shrMem.CreateViewAccessor())
                {
                    VGA_SETTING vs;
                    acc.Read(0, out vs);
                    if (vs.nLedCmd != 0)
                    {
                        lock (Applied) { Applied.Add(vs); }
                        vs.nLedCmd = 0;
                        acc.Write(0, ref vs);
                    }
                }
                mtx.ReleaseMutex();
                Thread.Sleep(10);
            }
        }
    }
}
