using Monitor_Comm_Lib;

namespace ucMonitor.Interface
{
    /// <summary>
    /// APLink notification delegate
    /// </summary>
    /// <param name="apLinkNotify">The APLink notification.</param>
    public delegate void APLink_Notify_Event_delegate(APLinkNotify apLinkNotify);

    /// <summary>
    /// APLink contract: the implementer takes the model name and app details and reports the APLink
    /// state through APLinkEvent.
    /// </summary>
    interface IAPLINK
    {
        /// <summary>
        /// Define APLink Event.
        /// </summary>
        event APLink_Notify_Event_delegate APLinkEvent;

        /// <summary>
        /// Property to set Model's name.
        /// </summary>
        /// <value>The name of the model.</value>
        string ModelName { get; set; }

        /// <summary>
        /// Judge whether can provide adjustment function(normal, unsupported, doing, higher version) by model name and AP version.
        /// </summary>
        /// <param name="AppName">Name of the application.</param>
        /// <param name="AppPath">The application path.</param>
        void CheckAPLinkState(string AppName, string AppPath);
    }

    /// <summary>
    /// Calls made on a monitor user control: set the language, update the UI after a hotkey, clear
    /// contact data, and attach an APLINK page.
    /// </summary>
    interface IUC_COMM
    {
        void SetLeng(string lang);
        void UpdateUIAfterHotkeyPassed(string com);

        void ClearContact();
        void SetAPLinkPage(UserControls.APLINK ap);
    }
}
