/*
 * Writes application messages to the Windows Event Log under a source named after the application,
 * and registers that source in the Application log when it is missing. Info, Warning and Error map
 * to the matching EventLogEntryType.
 */
using System.Windows;
using System.Diagnostics;
using System.IO;

namespace QUALAFEN.Helper
{
    /*
    EventLogEntryType.Error :  錯誤事件  。等級：紅 (表示操作重大事件，例如無法載入驅動程式或軟體/驅動無法正常運作...等)
    EventLogEntryType.Warning：警告事件  。等級：黃 (表示資訊性事件，讓使用者知道某次操作是否成功，存在的風險)
    EventLogEntryType.Information：資訊事件  。等級：藍 (表示事件紀錄相關資訊)
    */
    public class LogFile
    {
        //Event Log物件，跟作業系統介接
        private string APName = "";
        /// <summary>
        /// Registering a new event source usually requires administrative rights; once the source
        /// exists, this check passes without writing anything.
        /// </summary>
        public LogFile(string Name, string Path)
        {
            APName = Name;
            // 建立與Event Viewer的連結
            if (!EventLog.SourceExists(APName))
                EventLog.CreateEventSource(APName, "Application");
        }

        //程式內要呼叫Log時，可用此方式呼叫
        public void wrLog(string szMsg, EventLogLevel EventLevel, int EventID = 0)
        {
            //存到Event Log
            if (EventLevel == EventLogLevel.Info)
                EventLog.WriteEntry(APName, szMsg);
            // Warning and Error pass EventID; the Info entry is written with the default type and
            // no ID.
            if (EventLevel == EventLogLevel.Warning)
                EventLog.WriteEntry(APName, szMsg, EventLogEntryType.Warning, EventID);
            if (EventLevel == EventLogLevel.Error)
                EventLog.WriteEntry(APName, szMsg, EventLogEntryType.Error, EventID);
        }

    }
}
