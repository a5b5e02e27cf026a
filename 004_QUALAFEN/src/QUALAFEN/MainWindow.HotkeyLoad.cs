/*
 * Loads and saves the window's hotkey and gaming-profile settings as XML. LoadHotKeyXML reads
 * HotKey.xml, and DisplayHotKeyNodes passes each child of the root to DisplayHotKeyNodes_Sub,
 * which appends one HotKeyNote to HotKeyProfile. LoadHotKeyProfile2ListView or
 * LoadHotKeyProfile2ListViewfor_show then turns each complete entry into a row, builds its
 * modifier mask and registers it, and updates the matching left-list item. On the profile side,
 * SavePage_Click either appends a new "user_N" page through Save2Xml and add_a_single_page or
 * rewrites an existing page in place. Both paths read CurrentPage after FillCurrentPage and share
 * doc_page, add_text_title and Modify_Index with the title-editing handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.Windows.Interop;

using System.Xml;

using System.Management;//for GetProcessStatus
using System.Threading;

using QUALAFEN.Helper;


using NN = System.Int32;
using CNT = System.Byte;
using SEL = System.UInt16;
using Message = System.UInt64;
using Err = System.UInt32;
using TRUE_FALSE = System.Boolean;
using USB_PORT = System.Byte;
using System.Windows.Media.Animation;

namespace QUALAFEN
{ 
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Builds one HotKeyList row per complete HotKeyProfile entry and registers its hotkey. It
        /// also sets the edit image and the cover flag, and writes its changes back into
        /// Left_HotKey_item_org. It then rebuilds left_HotKeyListView from that list, so a function
        /// that already has a hotkey no longer appears on the left.
        /// </summary>
        private void LoadHotKeyProfile2ListViewfor_show()
        {
            int i, j;
            UInt32 Mod_key = 0,
                vk_key = 0;

            // Entries are taken in profile order, and i becomes the row's Hot_key_tag, so the tag
            // is the entry's position in HotKeyProfile and not its position in the list view.
            for (i = 0; i < HotKeyProfile.Count; i++)
            {
                HotKeyNote hnote = new HotKeyNote();
                hnote = HotKeyProfile[i];
                // An entry is used only when all four fields are non-empty; an entry with any of
                // them empty gets no row and no registration.
                if (
                    ((hnote.key != "") &&
                    (hnote.alt != "") &&
                    (hnote.ctrl != "") &&
                    (hnote.shift != ""))
                    )
                {
                    HotKey_item item = new HotKey_item();
                    item.function_Title = hnote.title;
                    item.function_Title2 = hnote.title2;
                    item.function_Title_color = Col_Sel.Foreground;

                    // Only the exact string "1" counts as pressed. Any other value is shown with
                    // the background colour and grey 125,125,125 text, and it is stored back as
                    // "0", so a value such as "2" ends up as "0".
                    if (hnote.alt == "1") { item.alt_color = Col_Sel.Foreground; item.alt_color_fore = System.Windows.Media.Brushes.White; item.alt = "1"; }
                    else { item.alt_color = Col_Sel.Background; item.alt_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125)); item.alt = "0"; }

                    if (hnote.ctrl == "1") { item.control_color = Col_Sel.Foreground; item.control_color_fore = System.Windows.Media.Brushes.White; item.control = "1"; }
                    else { item.control_color = Col_Sel.Background; item.control_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125)); item.control = "0"; }

                    if (hnote.shift == "1") { item.shift_color = Col_Sel.Foreground; item.shift_color_fore = System.Windows.Media.Brushes.White; item.shift = "1"; }
                    else { item.shift_color = Col_Sel.Background; item.shift_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125)); item.shift = "0"; }

                    item.Hot_key = hnote.key;
                    // Hot_key keeps the text as saved, and kk holds the result of
                    // ConvertString2key for the same text.
                    item.kk = ConvertString2key(hnote.key);
                    item.vk_key = hnote.vk_key;

                    item.Hot_key_color_fore = System.Windows.Media.Brushes.White;
                    item.Hot_key_color = Col_Sel.Background;
                    // With profile entries 0, 1 and 2 where entry 1 is incomplete, the rows get
                    // tags "0" and "2", and the gap is kept.
                    item.Hot_key_tag = (i).ToString();

                    item.fun_title_enable = true;
                    item.hot_key_del_enable = false;
                    item.hot_key_add_enable = false;
                    // The edit image is a resource compiled into the application and loaded
                    // through a pack URI.
                    item.modify_ok = new BitmapImage(new Uri("pack://application:,,,/Images/Cross_Edit.png", UriKind.RelativeOrAbsolute));
                    item.hot_enable = true;
                    item.alt_enable = true;
                    item.ctrl_enable = true;
                    item.shift_enable = true;
                    item.hot_key_cover_enable = true;
                    item.left_Hot_key_tag = hnote.left_tag;
                    HotKeyList.Items.Add(item);
                    // The view is refreshed after every row, so the rows appear one at a time
                    // while the loop runs.
                    HotKeyList.Items.Refresh();

                    // Mod_key is reset for every entry. The first bit is assigned and the others
                    // are OR-ed in, so no bits carry over from the previous entry.
                    vk_key = item.vk_key;
                    Mod_key = 0;
                    // The modifier bits come from the colours set above. A colour is Foreground
                    // exactly when the saved flag was "1". For Alt+Shift the mask is 0x0001 |
                    // 0x0004 = 0x0005, and with Control added it is 0x0007.
                    if (item.alt_color == Col_Sel.Foreground) Mod_key = 0x0001;//MOD_ALT
                    if (item.shift_color == Col_Sel.Foreground) Mod_key |= 0x0004;//MOD_SHIFT
                    if (item.control_color == Col_Sel.Foreground) Mod_key |= 0x0002;//MOD_CONTROL
                    // The left tag, not the row tag, identifies the registration.
                    Register_HotKey_add(item.left_Hot_key_tag, Mod_key, vk_key, 0);

                    // Scans Left_HotKey_item_org, up to the number of rows left_HotKeyListView
                    // shows at this point, for the item whose two titles both match this row.
                    for (j = 0; j < left_HotKeyListView.Items.Count; j++)
                    {
                        Left_HotKey_item t = new Left_HotKey_item();
                        t = Left_HotKey_item_org[j];

                        if ((t.left_function_Title == item.function_Title) && (t.left_function_Title2 == item.function_Title2))
                        {
                            // The matched item loses its border and is marked disabled. It is
                            // written back by index so that the rebuild below sees the change. The
                            // scan stops at the first match.
                            t.left_border_color = null;
                            t.left_fun_title_enable = false;
                            Left_HotKey_item_org[j] = t;
                            break;
                        }
                    }
                }
            }
            // The left view is emptied and refilled from Left_HotKey_item_org, keeping only items
            // still enabled. Items disabled in the loop above are therefore dropped from it.
            left_HotKeyListView.Items.Clear();

            for (j = 0; j < Left_HotKey_item_org.Count; j++)
            {
                Left_HotKey_item t = new Left_HotKey_item();
                t = Left_HotKey_item_org[j];
                if (t.left_fun_title_enable == true)
                    left_HotKeyListView.Items.Add(t);
            }
            left_HotKeyListView.Items.Refresh();

            return;
        }

        /// <summary>
        /// Builds a HotKeyList row and registers a hotkey for each complete HotKeyProfile entry, as
        /// LoadHotKeyProfile2ListViewfor_show does. It does not set the edit image or the cover
        /// flag, and it does not add rows to the view. It leaves left_HotKeyListView's contents as
        /// they are, touching only the border of each matching item. DisplayHotKeyNodes calls it
        /// after parsing the file.
        /// </summary>
        private void LoadHotKeyProfile2ListView()
        {
            int i, j;
            UInt32 Mod_key = 0,
                vk_key = 0;

            for (i = 0; i < HotKeyProfile.Count; i++)
            {
                HotKeyNote hnote = new HotKeyNote();
                hnote = HotKeyProfile[i];
                // Entries with an empty key or modifier field are skipped and get no registration.
                if (
                    ((hnote.key != "") &&
                    (hnote.alt != "") &&
                    (hnote.ctrl != "") &&
                    (hnote.shift != ""))
                    )
                {
                    HotKey_item item = new HotKey_item();
                    item.function_Title = hnote.title;
                    item.function_Title2 = hnote.title2;
                    item.vk_key = hnote.vk_key;
                    item.function_Title_color = Col_Sel.Foreground;

                    if (hnote.alt == "1") { item.alt_color = Col_Sel.Foreground; item.alt_color_fore = System.Windows.Media.Brushes.White; item.alt = "1"; }
                    else { item.alt_color = Col_Sel.Background; item.alt_color_fore = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 125, 125, 125)); item.alt = "0"; }

                    if (hnote.ctrl == "1") { item.control_color = Col_Sel.Foreground; item.control_color_fore = System.Windows.Media.Brushes.White; item.control = "1"; }
                    else { item.control_color = Col_Sel.Background; item.control_color_fore = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)); item.control = "0"; }

                    if (hnote.shift == "1") { item.shift_color = Col_Sel.Foreground; item.shift_color_fore = System.Windows.Media.Brushes.White; item.shift = "1"; }
                    else { item.shift_color = Col_Sel.Background; item.shift_color_fore = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)); item.shift = "0"; }

                    item.Hot_key = hnote.key;
                    item.kk = ConvertString2key(hnote.key);

                    item.Hot_key_color_fore = System.Windows.Media.Brushes.White;
                    item.Hot_key_color = Col_Sel.Background;
                    item.Hot_key_tag = (i).ToString();
                    // The left tag is stored as a string and is the identifier passed to
                    // Register_HotKey_add.
                    item.left_Hot_key_tag = hnote.left_tag.ToString();

                    item.fun_title_enable = true;
                    item.hot_key_del_enable = false;
                    item.hot_key_add_enable = false;


                    item.hot_enable = true;
                    item.alt_enable = true;
                    item.ctrl_enable = true;
                    item.shift_enable = true;

                    // vk_key is converted to UInt32 for the registration call. A value that does
                    // not fit throws before any registration is attempted for this entry.
                    vk_key = Convert.ToUInt32(item.vk_key);
                    Mod_key = 0;
                    // Mask bits: Alt 0x0001, Control 0x0002, Shift 0x0004. For example, Ctrl+Shift
                    // gives 0x0002 | 0x0004 = 0x0006.
                    if (item.alt_color == Col_Sel.Foreground) Mod_key = 0x0001;//MOD_ALT
                    if (item.shift_color == Col_Sel.Foreground) Mod_key |= 0x0004;//MOD_SHIFT
                    if (item.control_color == Col_Sel.Foreground) Mod_key |= 0x0002;//MOD_CONTROL
                    Register_HotKey_add(item.left_Hot_key_tag, Mod_key, vk_key, 0);

                    // This loop reads the left rows straight from the view, not from
                    // Left_HotKey_item_org, and stops at the first row whose two titles both
                    // match.
                    for (j = 0; j < left_HotKeyListView.Items.Count; j++)
                    {
                        Left_HotKey_item t = new Left_HotKey_item();
                        t = (Left_HotKey_item)left_HotKeyListView.Items[j];

                        if ((t.left_function_Title == item.function_Title) && (t.left_function_Title2 == item.function_Title2))
                        {
                            // Only the border is cleared here. The row stays enabled, and nothing
                            // is written back to the view or to Left_HotKey_item_org.
                            t.left_border_color = null;
                            break;
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Maps a function tag from 0x00 to 0x26 to the second, smaller label of a hotkey row, such
        /// as on/off, up/down or a preset name, looked up through Lang_Obj. Several tags share one
        /// resource key; for example, every up tag uses "h_add". Any tag outside the cases, and KVM
        /// on a model whose Soc_Model does not start with 'M', returns the empty string.
        /// </summary>
        private string fill_hotket_title2(int tag)
        {
            int t = tag;
            switch (t)
            {
                case 0x00: //--------------------Dashboard----------------------
                    //ON/OFF
                    return (Lang_Obj.Get_Lang_Resource("hOn_Off"));
                case 0x01: //--------------------Timer----------------------
                           //Start/Reset
                    return (Lang_Obj.Get_Lang_Resource("Start_Reset"));
                case 0x02: //--------------------Timer----------------------
                    //Pause/Continue
                    return (Lang_Obj.Get_Lang_Resource("Pause_Continue"));

                case 0x03: //--------------------Timer----------------------
                           //ON/OFF
                    return (Lang_Obj.Get_Lang_Resource("h_Off"));

                case 0x04: //--------------------Counter----------------------
                           //+1
                    return (Lang_Obj.Get_Lang_Resource("h_Start_add"));
                case 0x05: //--------------------Counter----------------------
                           //-1
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x06: //--------------------Counter----------------------
                           //ON/OFF
                    return (Lang_Obj.Get_Lang_Resource("h_Off"));

                case 0x07: //--------------------Refresh_Rate----------------------
                    return (Lang_Obj.Get_Lang_Resource("hOn_Off"));

                case 0x08: //--------------------Crosshair----------------------
                    return (Lang_Obj.Get_Lang_Resource("hOn_Off"));

                case 0x09: //--------------------Aim_Stabilizer----------------------
                    return (Lang_Obj.Get_Lang_Resource("hOn_Off"));

                case 0x0A: //--------------------Black Equalizer----------------------
                           //Up
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x0B: //--------------------Black Equalizer----------------------
                           //Down
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x0C: //--------------------Super_Resolution----------------------
                           //Up

                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x0D: //--------------------Super_Resolution----------------------
                           //Down
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x0E: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Custom_1"));

                case 0x0F: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Custom_2"));

                case 0x10: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Custom_3"));

                case 0x11: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("FPS"));

                case 0x12: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("RTS_RPG"));

                case 0x13: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Movie"));

                case 0x14: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Reader"));

                case 0x15: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Standard"));

                case 0x16: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("sRGB"));

                // Overdrive's label depends on the monitor: models in this fixed list get the
                // "sqbs" resource, and every other model gets "qbs".
                case 0x17: //--------------------Overdrive----------------------
                    if ((Monitor_Model == "GBT3206") || (Monitor_Model == "GBT2715")
                        || (Monitor_Model == "GBT2716") || (Monitor_Model == "GBT2800")
                        || (Monitor_Model == "GBT3203")
                        || (Monitor_Model == "GBT270F") || (Monitor_Model == "GBT2710")
                        || (Monitor_Model == "GBT2402") || (Monitor_Model == "GBT2714")
                        || (Monitor_Model == "GBT2403") || (Monitor_Model == "GBT271A"))
                    {
                        return (Lang_Obj.Get_Lang_Resource("sqbs"));
                    }
                    return (Lang_Obj.Get_Lang_Resource("qbs"));

                case 0x18: //--------------------Brightness----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x19: //--------------------Brightness----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x1A: //--------------------Contrast----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x1B: //--------------------Contrast----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x1C: //--------------------Sharpness----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x1D: //--------------------Sharpness----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x1E: //--------------------Color_Vibrance----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x1F: //--------------------Color_Vibrance----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x20: //--------------------Low_Blue_Light----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));

                case 0x21: //--------------------Low_Blue_Light----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x22: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_add"));
                case 0x23: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_sub"));

                case 0x24: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("Mute"));

                case 0x25: //--------------------Input----------------------
                    // Soc_Model must be non-empty for tags 0x25 and 0x26, since its first
                    // character is read. A leading 'M' selects the input list that includes the
                    // extra entry.
                    if (Soc_Model[0] == 'M')
                        return (Lang_Obj.Get_Lang_Resource("HDMI1_HDMI2_DP_TC"));
                    else
                        return (Lang_Obj.Get_Lang_Resource("HDMI1_HDMI2_DP"));
                case 0x26: //--------------------KVM----------------------
                    // This label is a literal and is not translated. For other models the break
                    // falls through to the empty-string return.
                    if (Soc_Model[0] == 'M') return ("(USB B/TYPE C)");
                    break;
            }
            return ("");
        }
        /// <summary>
        /// Maps a function tag to the row's main title through Lang_Obj. Tags from the same feature
        /// share a title: for example, 0x01 to 0x03 all give "Timer", and 0x0E to 0x16 all give
        /// "Picture_Mode". fill_hotket_title2 supplies the part that tells them apart.
        /// </summary>
        private string fill_hotket_title(int tag)
        {
            int t = tag;
            switch (t)
            {
                case 0x00: //--------------------Dashboard----------------------
                    return (Lang_Obj.Get_Lang_Resource("Dashboard"));

                case 0x01: //--------------------Timer----------------------
                    return (Lang_Obj.Get_Lang_Resource("Timer"));

                case 0x02: //--------------------Timer----------------------
                    return (Lang_Obj.Get_Lang_Resource("Timer"));

                case 0x03: //--------------------Timer----------------------
                    return (Lang_Obj.Get_Lang_Resource("Timer"));

                case 0x04: //--------------------Counter----------------------
                    return (Lang_Obj.Get_Lang_Resource("Counter"));

                case 0x05: //--------------------Counter----------------------
                    return (Lang_Obj.Get_Lang_Resource("Counter"));

                case 0x06: //--------------------Counter----------------------
                    return (Lang_Obj.Get_Lang_Resource("Counter"));

                case 0x07: //--------------------Refresh_Rate----------------------
                    return (Lang_Obj.Get_Lang_Resource("Refresh_Rate"));

                case 0x08: //--------------------Crosshair----------------------
                    return (Lang_Obj.Get_Lang_Resource("Crosshair"));
                case 0x09: //--------------------Aim_Stabilizer----------------------
                    return (Lang_Obj.Get_Lang_Resource("Aim_Stabilizer"));

                case 0x0A: //--------------------Black_Equalizer----------------------
                    return (Lang_Obj.Get_Lang_Resource("Black_Equalizer"));

                case 0x0B: //--------------------Black_Equalizer----------------------
                    return  (Lang_Obj.Get_Lang_Resource("Black_Equalizer"));

                case 0x0C: //--------------------Super_Resolution----------------------
                    return (Lang_Obj.Get_Lang_Resource("Super_Resolution"));

                case 0x0D: //--------------------Super_Resolution----------------------
                    return (Lang_Obj.Get_Lang_Resource("Super_Resolution"));

                case 0x0E: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x0F: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x10: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x11: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x12: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x13: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x14: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x15: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x16: //--------------------Preset_Gaming_Mode----------------------
                    return (Lang_Obj.Get_Lang_Resource("Picture_Mode"));

                case 0x17: //--------------------Overdrive----------------------
                    return (Lang_Obj.Get_Lang_Resource("Overdrive"));

                case 0x18: //--------------------Brightness----------------------
                    return (Lang_Obj.Get_Lang_Resource("Brightness"));

                case 0x19: //--------------------Brightness----------------------
                    return (Lang_Obj.Get_Lang_Resource("Brightness"));

                case 0x1A: //--------------------Contrast----------------------
                    return (Lang_Obj.Get_Lang_Resource("Contrast"));

                case 0x1B: //--------------------Contrast----------------------
                    return (Lang_Obj.Get_Lang_Resource("Contrast"));

                case 0x1C: //--------------------Sharpness----------------------
                    return (Lang_Obj.Get_Lang_Resource("Sharpness"));

                case 0x1D: //--------------------Sharpness----------------------
                    return (Lang_Obj.Get_Lang_Resource("Sharpness"));

                case 0x1E: //--------------------Color_Vibrance----------------------
                    return (Lang_Obj.Get_Lang_Resource("Color_Vibrance"));

                case 0x1F: //--------------------Color_Vibrance----------------------
                    return (Lang_Obj.Get_Lang_Resource("Color_Vibrance"));

                case 0x20: //--------------------Low_Blue_Light----------------------
                    return (Lang_Obj.Get_Lang_Resource("Low_Blue_Light"));

                case 0x21: //--------------------Low_Blue_Light----------------------
                    return (Lang_Obj.Get_Lang_Resource("Low_Blue_Light"));

                case 0x22: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("Volume"));

                case 0x23: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("Volume"));

                case 0x24: //--------------------Volume----------------------
                    return (Lang_Obj.Get_Lang_Resource("Volume"));

                case 0x25: //--------------------Input----------------------
                    return (Lang_Obj.Get_Lang_Resource("h_Input"));

                // KVM exists only when Soc_Model starts with 'M'. Otherwise the title is empty,
                // just as its second label is.
                case 0x26: //--------------------KVM----------------------
                    if (Soc_Model[0] == 'M') return ("KVM");
                    break;
            }
            return ("");
        }
        /// <summary>
        /// Builds one HotKeyNote from the child elements of one entry node and appends it to
        /// HotKeyProfile. Child names it does not know are ignored, and the order of children does
        /// not matter. Any fields that are absent keep the values HotKeyNote starts with.
        /// </summary>
        private void DisplayHotKeyNodes_Sub(XmlNode node)
        {
            HotKeyNote hnote;
            hnote = new HotKeyNote();

            XmlNodeList nodeList;
            nodeList = node.ChildNodes;

            // The element name is only a default title, and it is replaced once a left_tag child
            // is read.
            hnote.title = node.Name;
            foreach (XmlNode n in nodeList)
            {
                string str = "";
                str = n.Name;
                switch (str)
                {
                    case "left_tag":
                        hnote.left_tag = n.InnerText;
                        // left_tag is parsed as a decimal integer. For example, "5" is tag 0x05
                        // and gives "Counter", with the "h_sub" label as its second title. Text
                        // that is not a number throws FormatException, which ends the whole load
                        // in LoadHotKeyXML's catch.
                        hnote.title = fill_hotket_title(Convert.ToInt32(hnote.left_tag));
                        hnote.title2 = fill_hotket_title2(Convert.ToInt32(hnote.left_tag));
                        break;
                    case "alt":
                        hnote.alt = n.InnerText;
                        break;
                    case "ctrl":
                        hnote.ctrl = n.InnerText;
                        break;
                    case "shift":
                        hnote.shift = n.InnerText;
                        break;
                    case "key":
                        hnote.key = n.InnerText;
                        break;
                    case "vk_key":
                        // vk_key must parse as an unsigned 32-bit number. Negative or non-numeric
                        // text throws, and the load stops in the same way.
                        hnote.vk_key = Convert.ToUInt32(n.InnerText);
                        break;
                }
            }
            // The note is appended even when some fields were missing. The list builders later
            // skip it if key or a modifier field is empty.
            HotKeyProfile.Add(hnote);
        }

        /// <summary>
        /// Writes the root's type, name and attributes to the console, parses every child of the
        /// root as one hotkey entry, and then builds the hotkey rows. Entries are appended to
        /// HotKeyProfile, and this method does not clear it first.
        /// </summary>
        private void DisplayHotKeyNodes(XmlNode node)
        {
            if (node.NodeType == XmlNodeType.Text)
            {
                Console.WriteLine("Type = [" + node.NodeType + "] Value = " + node.Value);
            }
            else
            {
                Console.WriteLine("Type = [" + node.NodeType + "] Name = " + node.Name);
            }

            if (node.Attributes != null)
            {
                XmlAttributeCollection attrCollections = node.Attributes;
                foreach (XmlAttribute attr in attrCollections)
                {
                    Console.WriteLine("Attribute Name = " + attr.Name + "; Attribute Value = " + attr.Value);
                }
            }

            XmlNodeList nodeList;
            nodeList = node.ChildNodes;
            // If parsing throws partway through, the entries added before that point stay in
            // HotKeyProfile, and the list view is not built.
            foreach (XmlNode n in nodeList)
            {
                DisplayHotKeyNodes_Sub(n);
            }
            LoadHotKeyProfile2ListView();//display listview 
        }
        /// <summary>
        /// Loads HotKey.xml from the working directory. A missing file is created with an empty
        /// &lt;body&gt; element. Other failures, such as bad XML or a bad number in an entry,
        /// leave the file as it is.
        /// </summary>
        public void LoadHotKeyXML()
        {
            try
            {
                XmlDocument doc;
                doc = new XmlDocument();
                // The path is built from the process's current directory at call time, not from
                // the executable's folder.
                doc.Load(System.IO.Path.Combine(Environment.CurrentDirectory, "HotKey.xml"));
                XmlNode rootNode = doc.DocumentElement;
                DisplayHotKeyNodes(rootNode);
            }
            catch
            {
                // Any exception ends up here, but a new file is written only when none exists. The
                // new file holds just the empty root, so the next load finds no entries.
                if (!System.IO.File.Exists(System.IO.Path.Combine(Environment.CurrentDirectory, "HotKey.xml")))
                {
                    // The relative name resolves against the same current directory used by the
                    // load above.
                    using (XmlWriter writer = XmlWriter.Create("HotKey.xml"))
                    {
                        writer.WriteStartElement("body");
                        writer.WriteEndElement();
                        writer.Flush();
                    }
                }
            }
        }
        /// <summary>
        /// Closing the hotkey profile drop-down clears Hot0_Click_flag back to 0.
        /// </summary>
        private void Hot_Profile_DropDownClosed(object sender, EventArgs e)
        {
            Hot0_Click_flag = 0;
        }
        /// <summary>
        /// Writes one GamingPage as a fixed sequence of child elements under element. Some element
        /// names differ from the property names: ColorTemperature holds ColorTemp, OverDrive holds
        /// Overdrive, and LinkAP holds Link_AP_Name. SavePage_Click's edit path finds fields by
        /// these element names, so a renamed element must be renamed there too.
        /// </summary>
        public void add_a_single_page(XmlElement element, GamingPage cur_apge)
        {
            XmlElement[] e_ele = new XmlElement[19];

            add_a_node("PageTitle", element, e_ele[0], cur_apge.PageTitle);
            add_a_node("Brightness", element, e_ele[1], cur_apge.Brightness);
            add_a_node("Contrast", element, e_ele[2], cur_apge.Contrast);
            add_a_node("Sharpness", element, e_ele[3], cur_apge.Sharpness);
            add_a_node("BlackEQ", element, e_ele[4], cur_apge.BlackEQ);
            add_a_node("ColorVibrance", element, e_ele[5], cur_apge.ColorVibrance);
            add_a_node("LowBlueLight", element, e_ele[6], cur_apge.LowBlueLight);
            add_a_node("Gamma", element, e_ele[7], cur_apge.Gamma);
            add_a_node("ColorTemperature", element, e_ele[8], cur_apge.ColorTemp);
            add_a_node("OverDrive", element, e_ele[9], cur_apge.Overdrive);
            add_a_node("Dyac", element, e_ele[10], cur_apge.Dyac);
            add_a_node("FreeSync", element, e_ele[11], cur_apge.FreeSync);
            add_a_node("Minute", element, e_ele[12], cur_apge.Minute);
            add_a_node("Second", element, e_ele[13], cur_apge.Second);
            add_a_node("tag", element, e_ele[14], cur_apge.tag);

            // TxtVis is always saved as "0".
            add_a_node("TxtVis", element, e_ele[15], "0");
            // SuperResolution and icon come last. The edit path in SavePage_Click tolerates their
            // absence, so entries written without them can still be updated.
            add_a_node("LinkAP", element, e_ele[16], cur_apge.Link_AP_Name);
            add_a_node("SuperResolution", element, e_ele[17], cur_apge.SuperResolution);
            add_a_node("icon", element, e_ele[17], cur_apge.icon);
        }
        /// <summary>
        /// Creates an element with no namespace, named function_name, holding xml_text as a text
        /// node, and appends it to parent. The element is created by doc_page, so parent must
        /// belong to doc_page, because AppendChild rejects nodes from another document.
        /// </summary>
        public void add_a_node(string function_name, XmlElement parent, XmlElement xml_element, string xml_text)
        {
            xml_element = doc_page.CreateElement(string.Empty, function_name, string.Empty);
            // The value is stored as a text node, so characters such as '<' or '&' are escaped
            // when the document is saved.
            XmlText xml_content = doc_page.CreateTextNode(xml_text);
            xml_element.AppendChild(xml_content);
            parent.AppendChild(xml_element);
        }

        /// <summary>
        /// Applies the title typed in add_text_title to the XHDList row at Modify_Index. It returns
        /// true when the title was applied. It returns false when the index is past the end of the
        /// list, or when the title is empty; in that case the row is deleted.
        /// </summary>
        public Boolean RestoreTxtEdit()//1126
        {
            if (Modify_Index >= XHDList.Items.Count) return false;
            KBBtnStyle_Sel aaa = new KBBtnStyle_Sel();
            aaa = (KBBtnStyle_Sel)XHDList.Items[Modify_Index];
            // An empty or null title means the new or edited row is discarded through
            // Delete_XHDList instead of being kept without a name.
            if (add_text_title == null || add_text_title == "")
            {
                this.Delete_XHDList(Modify_Index);
                XHDList.Items.Refresh();
                return false;
            }

            user_edit_profile_title = add_text_title;
            aaa.KB_Title = add_text_title;
            // A row whose title was hidden during editing is shown again. It is written back into
            // Items only in that case, and the refresh below redraws the list either way.
            if (aaa.KB0_Vis == "Hidden")
            {
                aaa.KB0_Vis = "Visible";
                XHDList.Items[Modify_Index] = aaa;
            }
            XHDList.Items.Refresh();
            return true;
        }
        /// <summary>
        /// Appends CurrentPage to the profile file as a new element named "user_" followed by
        /// user_profile_count, then saves and increments the count. For example, with a count of 3
        /// it writes user_3, and the count becomes 4. Any failure is swallowed. If the failure
        /// happens before the save, the file is unchanged and the count does not move.
        /// </summary>
        public void Save2Xml()
        {
            try
            {
                doc_page = new XmlDataDocument();
                doc_page.Load(System.IO.Path.Combine(Environment.CurrentDirectory, gprofile_name));
                XmlNode rootNode = doc_page.DocumentElement;
                // A page without its own title takes the text last typed into the title box.
                if (CurrentPage.PageTitle == null || CurrentPage.PageTitle == "")
                    CurrentPage.PageTitle = add_text_title;
                //add here for adding new node
                XmlElement elecustompage;
                elecustompage = doc_page.CreateElement(string.Empty, "user_" + user_profile_count.ToString(), string.Empty);
                add_a_single_page(elecustompage, CurrentPage);
                rootNode.AppendChild(elecustompage);
                // The save uses the bare file name, which resolves against the current directory,
                // the same folder the load above used.
                doc_page.Save(gprofile_name);
                user_profile_count++;
            }
            catch { }
        }
        /// <summary>
        /// Saves the profile being added or edited in XHDList. When xhdlist_add_edit is 0, a new
        /// page is appended to GamingProfile and to the file. Otherwise the existing "user_" entry
        /// for Modify_Index is rewritten field by field. A name conflict shows a warning, and in
        /// that case nothing is saved.
        /// </summary>
        private void SavePage_Click(object sender, RoutedEventArgs e)
        {
            if (xhdlist_add_edit == 0)
            {
                if (!CheckXHDListConflict())
                {
                    // FillCurrentPage must run first, so that CurrentPage holds the editor's
                    // values before they are stored in memory and on disk.
                    FillCurrentPage();
                    GamingPage page = new GamingPage();
                    page = CurrentPage;
                    GamingProfile.Add(page);
                    Save2Xml();
                }
                else
                {
                    string t0 = Lang_Obj.Get_Lang_Resource("Profile_name_conflict");
                    string t2 = Lang_Obj.Get_Lang_Resource("OK");
                    string t3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    // If the dialog returns false, the method returns at once and leaves the
                    // pending row in the list.
                    if (!CusMsgBox(t0, IconType.WARNING, BtnType.BTN_OK, t2, t3, "-1")) return;

                    // With 9 pages in GamingProfile the threshold is 9 - 6 = 3. A list of 4 rows
                    // then loses its last row, while a list of 3 keeps all of them.
                    if ((xhdlist_add_edit == 0) && (XHDList.Items.Count > GamingProfile.Count - 6))
                    {
                        // The row being added is assumed to be the last one, and profile_index is
                        // wound back to match; a last row that has its profile was not just added.
                        XHDList.Items.Remove(XHDList.Items[XHDList.Items.Count - 1]);
                        XHDList.Items.Refresh();
                        profile_index--;
                    }
                }

            }
            else
            {
                if (!CheckXHDListConflict())
                {
                    FillCurrentPage();
                    doc_page = new XmlDataDocument();
                    doc_page.Load(System.IO.Path.Combine(Environment.CurrentDirectory, gprofile_name));
                    string node_name;
                    // Entries are found by the path body/user_N, so the root must be named body,
                    // and Modify_Index must equal the N that Save2Xml used. For example, index 2
                    // edits body/user_2.
                    node_name = "body/user_" + Modify_Index.ToString();
                    XmlNode node;
                    // Each of these fields, down to LinkAP, must exist under the entry, because
                    // the node found is written to directly without a null check.
                    node = doc_page.SelectSingleNode(node_name + "/PageTitle");
                    node.InnerText = CurrentPage.PageTitle;

                    node = doc_page.SelectSingleNode(node_name + "/Brightness");
                    node.InnerText = CurrentPage.Brightness;

                    node = doc_page.SelectSingleNode(node_name + "/Contrast");
                    node.InnerText = CurrentPage.Contrast;

                    node = doc_page.SelectSingleNode(node_name + "/Sharpness");
                    node.InnerText = CurrentPage.Sharpness;

                    node = doc_page.SelectSingleNode(node_name + "/BlackEQ");
                    node.InnerText = CurrentPage.BlackEQ;

                    node = doc_page.SelectSingleNode(node_name + "/ColorVibrance");
                    node.InnerText = CurrentPage.ColorVibrance;

                    node = doc_page.SelectSingleNode(node_name + "/LowBlueLight");
                    node.InnerText = CurrentPage.LowBlueLight;

                    node = doc_page.SelectSingleNode(node_name + "/Gamma");
                    node.InnerText = CurrentPage.Gamma;
                    node = doc_page.SelectSingleNode(node_name + "/ColorTemperature");
                    node.InnerText = CurrentPage.ColorTemp;

                    node = doc_page.SelectSingleNode(node_name + "/OverDrive");
                    node.InnerText = CurrentPage.Overdrive;
                    node = doc_page.SelectSingleNode(node_name + "/Dyac");
                    node.InnerText = CurrentPage.Dyac;
                    node = doc_page.SelectSingleNode(node_name + "/FreeSync");
                    node.InnerText = CurrentPage.FreeSync;
                    node = doc_page.SelectSingleNode(node_name + "/Minute");
                    node.InnerText = CurrentPage.Minute;

                    node = doc_page.SelectSingleNode(node_name + "/Second");
                    node.InnerText = CurrentPage.Second;

                    node = doc_page.SelectSingleNode(node_name + "/tag");
                    node.InnerText = CurrentPage.tag;

                    // Fields not rewritten here keep their saved value in the file: TxtVis.
                    node = doc_page.SelectSingleNode(node_name + "/LinkAP");
                    node.InnerText = CurrentPage.Link_AP_Name;

                    node = doc_page.SelectSingleNode(node_name + "/SuperResolution");
                    // Only SuperResolution and icon are updated when they exist, so older entries
                    // written without them can still be saved.
                    if (node != null) node.InnerText = CurrentPage.SuperResolution;
                    node = doc_page.SelectSingleNode(node_name + "/icon");
                    if (node != null) node.InnerText = CurrentPage.icon;

                    // Edits go back to the same file name, relative to the current directory.
                    doc_page.Save(gprofile_name);
                }
                else
                {
                    string t0 = Lang_Obj.Get_Lang_Resource("Profile_name_conflict");
                    string t2 = Lang_Obj.Get_Lang_Resource("OK");
                    string t3 = Lang_Obj.Get_Lang_Resource("Cancel");
                    if (CusMsgBox(t0, IconType.WARNING, BtnType.BTN_OK, t2, t3, "-1"))
                    {
                        // When the conflict is acknowledged, the pending title is reset to the
                        // row's title from before the edit, so a later RestoreTxtEdit writes back
                        // the earlier name.
                        add_text_title = xhdlist_org_item_title;
                    }
                }

            }
        }

        /// <summary>
        /// Mirrors the title box into add_text_title on every change. RestoreTxtEdit and Save2Xml
        /// read that field. The sender is expected to be a TextBox, because the "as" cast leaves
        /// aaa null for anything else.
        /// </summary>
        private void KB0_text_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox aaa = sender as System.Windows.Controls.TextBox;
            add_text_title = aaa.Text;
        }

        private void KB0_text_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Starts startWatch after hooking startWatch_EventArrived. Any exception from hooking or
        /// starting is swallowed, so the watcher may simply not run.
        /// </summary>
        private void WaitForProcess()
        {

            try
            {
                // Removing the handler before adding it means repeated calls leave a single
                // subscription, because delegates to the same method on the same instance compare
                // equal.
                startWatch.EventArrived -= new EventArrivedEventHandler(startWatch_EventArrived);
                startWatch.EventArrived += new EventArrivedEventHandler(startWatch_EventArrived);
                startWatch.Start();
            }
            catch
            {
            }

        }
    }
}
