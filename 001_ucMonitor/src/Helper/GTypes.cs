/*
 * Provides helpers for WPF bindings. The first is a converter that turns a control name and a
 * state parameter into a packaged button image. The second is a notifying list item that holds a
 * name, an id and two combo selections. The third holds twelve 16-bit values. The converter first
 * picks an image path under the Default folder from the value. It then swaps that folder for Hover
 * or Click according to the parameter, and loads the image eagerly. LIST_ITEMS raises
 * PropertyChanged only when a notifying property really changes value, so bound views see only
 * real updates.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

using Monitor_Comm_Lib;

namespace ucMonitor.Helper
{
    /// <summary>
    /// One-way only: ConvertBack always throws NotSupportedException, so a binding that uses this
    /// converter must not write back to its source.
    /// </summary>
    class NameToImg : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is cast directly, so a non-string value throws InvalidCastException. A
            // null string matches no case and falls to default.
            string sValue = (string)value;
            // A name that matches no case leaves uri empty, so new Uri("") below throws; the
            // exception is caught and only logged to the console.
            string uri = "";
            switch (sValue)
            {
                case "Main":
                case "GS_BTN":
                case "DS_BTN":
                case "GA_BTN":
                case "KS_BTN":
                case "ASW_Btn":
                case "DSW_Btn":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_main.png";
                    break;
                case "ApplyBtn":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_apply.png";
                    break;
                case "DefaultBtn":
                case "ResetBtn":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_reset.png";
                    break;
                case "KVM_SW":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_switch.png";
                    break;
                case "COUNT_UP":
                case "COUNT_DOWN":
                case "AXIS_SAT":
                case "AXIS_HUE":
                case "RPIP":
                case "RPBP":
                case "Cross_Small":
                case "Cross_Large":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_radio.png";
                    break;
                case "AddHotkeyBtn":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_add2.png";
                    break;
                case "CrossEditBtn":
                case "ListTemp":
                case "PM_EditBtn":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_edit.png";
                    break;
                case "UnacceptBtn":
                case "CrossUnaccept":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_unaccept.png";
                    break;
                case "PM_Import":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_import.png";
                    break;
                case "PM_Export":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_export.png";
                    break;
                case "ANC_HeadSet":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_headset.png";
                    break;
                case "ANC_MIC1":
                case "ANC_MIC2":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_mic.png";
                    break;
                case "CrossSave":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_save.png";
                    break;
                case "CrossDel":
                    uri = "pack://application:,,,/ucMonitor;component/Images/Default/Btn_Delete.png";
                    break;
                default: break;
            }
            // The converter parameter selects the state: HOVER and CLICK rewrite the Default
            // folder segment, and any other parameter, including null, keeps the Default image.
            // For example, DS_BTN with CLICK gives .../Images/Click/Btn_main.png.
            string sParam = (string)parameter;
            switch (sParam)
            {
                case "HOVER":
                    uri = uri.Replace("Default", "Hover");
                    break;
                case "CLICK":
                    // CrossEditBtn keeps its Default image in the clicked state, although it still
                    // gets a Hover image.
                    if (sValue != "CrossEditBtn")
                        uri = uri.Replace("Default", "Click");
                    break;
                default: break;
            }

            BitmapImage myBitmapImage = new BitmapImage();
            try
            {
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                myBitmapImage.BeginInit();
                // OnLoad reads the whole image while EndInit runs, so the image is fully decoded
                // before it is handed to the binding.
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage.UriSource = new Uri(uri);
                myBitmapImage.EndInit();
            }
            catch (Exception e)
            {
                Console.WriteLine("Jordan " + e.Message);
            }

            // The image is returned even when loading failed, so the binding always gets a
            // BitmapImage instance instead of null.
            return myBitmapImage;
        }

        public object ConvertBack(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Bindable list row. Name and ReadID are plain auto-properties without notification, while
    /// Visable and both combo selections raise PropertyChanged.
    /// </summary>
    public class LIST_ITEMS : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public int ReadID { get; set; }
        private int comboSelect1;
        private int comboSelect2;
        private Boolean _visable;

        public bool Visable
        {
            get
            {
                return _visable;
            }
            set
            {
                // Skipping equal values avoids redundant notifications and any update loops from
                // two-way bindings.
                if (_visable != value)
                {
                    _visable = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Visable"));
                }
            }
        }

        /// <summary>
        /// com1ID and com2ID keep the selections passed to the constructor. The ComboSelect setters
        /// do not update them, so after a user change they can differ from ComboSelect_1 and
        /// ComboSelect_2.
        /// </summary>
        public int com1ID;
        public int com2ID;
        public int ComboSelect_1
        {
            get
            {
                return comboSelect1;
            }
            set
            {
                if (comboSelect1 != value)
                {
                    comboSelect1 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ComboSelect_1"));
                }
            }
        }

        public int ComboSelect_2
        {
            get
            {
                return comboSelect2;
            }
            set
            {
                if (comboSelect2 != value)
                {
                    comboSelect2 = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ComboSelect_2"));
                }
            }
        }

        public LIST_ITEMS(int rid, int sel1, int sel2, string name)
        {
            // The constructor sets the backing fields directly, so no PropertyChanged event is
            // raised during construction.
            _visable = false;
            Name = name;
            ReadID = rid;
            com1ID = comboSelect1 = sel1;
            com2ID = comboSelect2 = sel2;
        }

        private void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // The null check skips raising when no handler is attached, such as before any binding
            // has subscribed.
            if (PropertyChanged != null) PropertyChanged(this, args);
        }

    }

    /// <summary>
    /// Holds one Sat and one Hue value for each of R, G, B, C, M and Y, twelve Int16 properties in
    /// all.
    /// </summary>
    public class SIX_AIXS
    {
        public Int16 RSat { get; set; }
        public Int16 GSat { get; set; }
        public Int16 BSat { get; set; }
        public Int16 CSat { get; set; }
        public Int16 MSat { get; set; }
        public Int16 YSat { get; set; }
        public Int16 RHue { get; set; }
        public Int16 GHue { get; set; }
        public Int16 BHue { get; set; }
        public Int16 CHue { get; set; }
        public Int16 MHue { get; set; }
        public Int16 YHue { get; set; }
        public SIX_AIXS()
        {
            // All twelve values start at -1 instead of the default 0.
            RSat = GSat = BSat = CSat = MSat = YSat = -1;
            RHue = GHue = BHue = CHue = MHue = YHue = -1;
        }



    }
}
