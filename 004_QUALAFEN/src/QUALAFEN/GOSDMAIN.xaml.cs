/*
 * Wires the main window's XAML layout to code. ConnectLayout first subscribes the window's own
 * lifecycle and input events. It then walks the named elements page by page: the monitor list,
 * navigation, picture modes, sliders, crosshair, PIP/PBP, dashboard, hotkeys, input, ANC, KVM and
 * about. Each element is fetched by name with FindName and stored in a field of this partial
 * class, and where needed the matching handlers are attached. The method shares no state beyond
 * those fields, but it must run once, after the XAML has been loaded, before any handler can fire.
 */
using HTTP_LIB;
using Microsoft.Win32;
using picker;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace QUALAFEN
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Resolves every named element and subscribes handlers in one pass. FindName searches the
        /// window's name scope, so it only finds elements after the XAML content has been loaded.
        /// Event subscription with += adds a handler on each call, so running this method twice
        /// would attach every handler twice, and each click or hover would then run its handler
        /// twice.
        /// </summary>
        private void ConnectLayout()
        {
            // Closing is raised before Closed, and Closing can still cancel the close. Closed is
            // raised only after the window has actually gone, so both are hooked to act at two
            // different points of shutdown.
            Closed += Window_Closed;
            KeyUp += Window_KeyUp;
            // PreviewKeyDown is a tunnelling event, so the window sees each key press before the
            // focused child control does. KeyUp, by contrast, bubbles up from the focused element
            // and reaches the window last.
            PreviewKeyDown += Window_PreviewKeyDown_1;
            Closing += Window_Closing;
            Loaded += Window_Loaded_1;
            // Activated is raised every time the window comes to the foreground, not only at
            // startup, whereas Loaded is raised once when the layout is first ready.
            Activated += Window_Activated_1;
            MouseDoubleClick += Window_MouseDoubleClick_1;

            // The "as" cast yields null when no element has that name or the element has a
            // different type. Fields that are only looked up then stay null without notice, but a
            // lookup followed by "+=" throws a NullReferenceException at once, so each name and
            // type here must match the XAML exactly.
            Main_Board = FindName("Main_Board") as Border;
            grid = FindName("grid") as Grid;
            Model_Name = FindName("Model_Name") as Label;
            title_border = FindName("title_border") as Border;
            // The title border gets its own left-button handler, so pressing on the title strip is
            // handled separately from the rest of the window.
            title_border.MouseLeftButtonDown += title_border_MouseLeftButtonDown;
            // Image is written with its full namespace because System.Drawing, also imported, has
            // its own Image type, and the bare name would be ambiguous. The six cross_image_temp
            // images are only looked up here and get no handlers.
            cross_image_temp = FindName("cross_image_temp") as System.Windows.Controls.Image;
            cross_image_temp2 = FindName("cross_image_temp2") as System.Windows.Controls.Image;
            cross_image_temp3 = FindName("cross_image_temp3") as System.Windows.Controls.Image;
            cross_image_temp4 = FindName("cross_image_temp4") as System.Windows.Controls.Image;
            cross_image_temp5 = FindName("cross_image_temp5") as System.Windows.Controls.Image;
            cross_image_temp6 = FindName("cross_image_temp6") as System.Windows.Controls.Image;

            // The five direction buttons C, U, D, L and R each get a separate Click handler, so no
            // handler has to work out which direction was pressed.
            C_Btn = FindName("C_Btn") as Button;
            C_Btn.Click += C_Btn_Click;
            U_Btn = FindName("U_Btn") as Button;
            U_Btn.Click += U_Btn_Click;
            D_Btn = FindName("D_Btn") as Button;
            D_Btn.Click += D_Btn_Click;
            L_Btn = FindName("L_Btn") as Button;
            L_Btn.Click += L_Btn_Click;
            R_Btn = FindName("R_Btn") as Button;
            R_Btn.Click += R_Btn_Click;
            grid0 = FindName("grid0") as Grid;
            KVM_Win_on = FindName("KVM_Win_on") as Button;
            KVM_Win_on.Click += KVM_Win_on_Click;
            KVM_Win_off = FindName("KVM_Win_off") as Button;
            KVM_Win_off.Click += KVM_Win_off_Click;
            // The Close field holds a Button and has the same name as Window's Close method.
            // Inside this class the name refers to the field, so calling the window's Close method
            // from here needs a base or cast qualifier.
            Close = FindName("Close") as Button;
            Close.Click += Close_Click;
            // The same button has two separate actions: a normal Click, and a right-button release
            // that runs a different handler.
            Close.MouseRightButtonUp += Close_MouseRightButtonUp;

            // Mon1 to Mon6 follow one pattern, each a Grid with enter, leave and left-button-down
            // handlers plus a paired Monitor_Show image and Monitor label. Adding a seventh slot
            // means adding a field, a lookup and all three handlers in the same way.
            Mon1 = FindName("Mon1") as Grid;
            Mon1.MouseEnter += Mon1_MouseEnter;
            Mon1.MouseLeave += Mon1_MouseLeave;
            Mon1.MouseLeftButtonDown += Mon1_MouseLeftButtonDown;
            // The kvm_sec and kvm_get text boxes get no handlers, so their text is only read or
            // written by code, while kvm_start's Click is the action tied to them.
            kvm_sec = FindName("kvm_sec") as TextBox;
            kvm_get = FindName("kvm_get") as TextBox;
            kvm_start = FindName("kvm_start") as Button;
            kvm_start.Click += kvm_start_Click;
            Monitor_Show1 = FindName("Monitor_Show1") as System.Windows.Controls.Image;
            Monitor_1 = FindName("Monitor_1") as Label;
            Mon2 = FindName("Mon2") as Grid;
            Mon2.MouseEnter += Mon2_MouseEnter;
            Mon2.MouseLeave += Mon2_MouseLeave;
            Mon2.MouseLeftButtonDown += Mon2_MouseLeftButtonDown;
            Monitor_Show2 = FindName("Monitor_Show2") as System.Windows.Controls.Image;
            Monitor_2 = FindName("Monitor_2") as Label;
            Mon3 = FindName("Mon3") as Grid;
            Mon3.MouseEnter += Mon3_MouseEnter;
            Mon3.MouseLeave += Mon3_MouseLeave;
            Mon3.MouseLeftButtonDown += Mon3_MouseLeftButtonDown;
            Monitor_Show3 = FindName("Monitor_Show3") as System.Windows.Controls.Image;
            Monitor_3 = FindName("Monitor_3") as Label;
            Mon4 = FindName("Mon4") as Grid;
            Mon4.MouseEnter += Mon4_MouseEnter;
            Mon4.MouseLeave += Mon4_MouseLeave;
            Mon4.MouseLeftButtonDown += Mon4_MouseLeftButtonDown;
            Monitor_Show4 = FindName("Monitor_Show4") as System.Windows.Controls.Image;
            Monitor_4 = FindName("Monitor_4") as Label;
            Mon5 = FindName("Mon5") as Grid;
            Mon5.MouseEnter += Mon5_MouseEnter;
            Mon5.MouseLeave += Mon5_MouseLeave;
            Mon5.MouseLeftButtonDown += Mon5_MouseLeftButtonDown;
            Monitor_Show5 = FindName("Monitor_Show5") as System.Windows.Controls.Image;
            Monitor_5 = FindName("Monitor_5") as Label;
            Mon6 = FindName("Mon6") as Grid;
            Mon6.MouseEnter += Mon6_MouseEnter;
            Mon6.MouseLeave += Mon6_MouseLeave;
            Mon6.MouseLeftButtonDown += Mon6_MouseLeftButtonDown;
            Monitor_Show6 = FindName("Monitor_Show6") as System.Windows.Controls.Image;
            Monitor_6 = FindName("Monitor_6") as Label;
            // MR_Btn and ML_Btn are wired after the six monitor slots; each gets its own Click
            // handler.
            MR_Btn = FindName("MR_Btn") as Button;
            MR_Btn.Click += MR_Btn_Click;
            ML_Btn = FindName("ML_Btn") as Button;
            ML_Btn.Click += ML_Btn_Click;

            // The six page labels are only looked up and get no handlers here. The buttons further
            // down pick the page.
            Gaming_Page = FindName("Gaming_Page") as Label;
            SelteviaKey_Page = FindName("SelteviaKey_Page") as Label;
            Monitor_Page = FindName("Monitor_Page") as Label;
            About_Page = FindName("About_Page") as Label;
            ANC_Page = FindName("ANC_Page") as Label;
            KVM_Page = FindName("KVM_Page") as Label;
            normal_btn = FindName("normal_btn") as Button;
            pressed_btn = FindName("pressed_btn") as Button;
            normal_btn2 = FindName("normal_btn2") as Button;
            Col_Sel = FindName("Col_Sel") as Button;
            Gray_Sel = FindName("Gray_Sel") as Button;
            grid1 = FindName("grid1") as Grid;
            // Page_Select is shared by all six navigation buttons. It can only tell which page was
            // requested from the sender, which is the clicked button (for example KVM_btn when the
            // KVM button is pressed). Adding a navigation button means subscribing it here and
            // handling its sender there.
            Gaming_btn = FindName("Gaming_btn") as Button;
            Gaming_btn.Click += Page_Select;
            SelteviaKey_btn = FindName("SelteviaKey_btn") as Button;
            SelteviaKey_btn.Click += Page_Select;
            MonSet_btn = FindName("MonSet_btn") as Button;
            MonSet_btn.Click += Page_Select;
            KVM_btn = FindName("KVM_btn") as Button;
            KVM_btn.Click += Page_Select;
            AncSet_btn = FindName("AncSet_btn") as Button;
            AncSet_btn.Click += Page_Select;
            About_btn = FindName("About_btn") as Button;
            About_btn.Click += Page_Select;
            // The Loading border, its label and sprocketControl1 are only looked up. Their
            // visibility and text are set elsewhere while work is running.
            Loading = FindName("Loading") as Border;
            LoadingLabel = FindName("LoadingLabel") as Label;
            sprocketControl1 = FindName("sprocketControl1") as SprocketControl;

            grid2 = FindName("grid2") as Grid;
            // PicturePage_btn is a Grid, not a Button, so it has no Click event. Here it and its
            // image and labels are only fetched, while back2picture carries the enter, leave and
            // press handlers for that area.
            PicturePage_btn = FindName("PicturePage_btn") as Grid;
            PicturePage_img = FindName("PicturePage_img") as System.Windows.Controls.Image;
            PicturePage_txt = FindName("PicturePage_txt") as Label;
            PicturePage_txt2 = FindName("PicturePage_txt2") as Label;
            back2picture = FindName("back2picture") as System.Windows.Controls.Image;
            back2picture.MouseEnter += back2picture_MouseEnter;
            back2picture.MouseLeave += back2picture_MouseLeave;
            back2picture.MouseLeftButtonDown += back2picture_MouseLeftButtonDown;
            XHDList = FindName("XHDList") as ListView;
            profile_export = FindName("profile_export") as Label;
            // Add has two entry points: a right-button press and a normal Click (Add_Click_2). The
            // context menu then maps menu1 to Add_Click, which is a different handler from the
            // button's Click, and menu2 to Profiile_Input, whose name is kept as written.
            Add = FindName("Add") as Button;
            Add.MouseRightButtonDown += Add_MouseRightButtonDown;
            Add.Click += Add_Click_2;
            popup = FindName("popup") as ContextMenu;
            menu1 = FindName("menu1") as MenuItem;
            menu1.Click += Add_Click;
            menu2 = FindName("menu2") as MenuItem;
            menu2.Click += Profiile_Input;
            // Export maps to Profile_Output. Edit and Delete each get their own handlers, which
            // act on the XHDList list view.
            Export = FindName("Export") as Button;
            Export.Click += Profile_Output;
            Edit = FindName("Edit") as Button;
            Edit.Click += Edit_Click;
            Delete = FindName("Delete") as Button;
            Delete.Click += Delete_Click;
            border_down = FindName("border_down") as Border;
            add_border1 = FindName("add_border1") as Border;
            add_border2 = FindName("add_border2") as Border;
            modify_border1 = FindName("modify_border1") as Border;
            modify_border2 = FindName("modify_border2") as Border;
            // edit_OK and edit_Not are the confirm and cancel pair for the edit_border panel, and
            // each has its own handler. The add and modify borders are only looked up.
            edit_OK = FindName("edit_OK") as Button;
            edit_OK.Click += edit_OK_Click;
            edit_Not = FindName("edit_Not") as Button;
            edit_Not.Click += edit_Not_Click;
            edit_border = FindName("edit_border") as Border;
            // IMG_SEL is a button, while Profile_img is an image that takes a left-button press,
            // so the profile picture can be chosen from either control with different handlers.
            IMG_SEL = FindName("IMG_SEL") as Button;
            IMG_SEL.Click += IMG_SEL_Click;
            Profile_img = FindName("Profile_img") as System.Windows.Controls.Image;
            Profile_img.MouseLeftButtonDown += Profile_img_MouseLeftButtonDown;
            // KB0_text has three handlers. KeyDown runs before a key changes the text, TextChanged
            // runs after each edit including ones made by code, and LostFocus runs when focus
            // leaves the box. So code that sets Text also triggers TextChanged.
            KB0_text = FindName("KB0_text") as TextBox;
            KB0_text.KeyDown += KB0_text_KeyDown;
            KB0_text.TextChanged += KB0_text_TextChanged;
            KB0_text.LostFocus += KB0_text_LostFocus;
            canvas = FindName("canvas") as Canvas;

            // The eight *_black borders are only looked up, with no handlers; code elsewhere shows
            // or hides them.
            standard_black = FindName("standard_black") as Border;
            fps_black = FindName("fps_black") as Border;
            rts_black = FindName("rts_black") as Border;
            movie_black = FindName("movie_black") as Border;
            reader_black = FindName("reader_black") as Border;
            srgb_black = FindName("srgb_black") as Border;
            toteam_black = FindName("toteam_black") as Border;
            blank_black = FindName("blank_black") as Border;
            // Standard_btn reacts to MouseLeftButtonUp, while FPS, RTS, Movie, Reader and sRGB
            // react to MouseLeftButtonDown. So Standard acts on release and the others act on
            // press. FPS_btn is a Grid whose handlers are named FPS_txt_*.
            Standard_btn = FindName("Standard_btn") as Grid;
            Standard_btn.MouseEnter += Standard_btn_MouseEnter;
            Standard_btn.MouseLeave += Standard_btn_MouseLeave;
            Standard_btn.MouseLeftButtonUp += Standard_btn_MouseLeftButtonUp;
            Standard_img = FindName("Standard_img") as System.Windows.Controls.Image;
            Standard_txt = FindName("Standard_txt") as Label;
            // Each mode has a reset image with its own enter, leave and press handlers, separate
            // from the mode's own button. Pressing the reset icon raises the reset image's
            // handler, not the mode button's press handler.
            standard_reset = FindName("standard_reset") as System.Windows.Controls.Image;
            standard_reset.MouseEnter += standard_reset_MouseEnter;
            standard_reset.MouseLeave += standard_reset_MouseLeave;
            standard_reset.MouseLeftButtonDown += standard_reset_MouseLeftButtonDown;
            FPS_btn = FindName("FPS_btn") as Grid;
            FPS_btn.MouseEnter += FPS_txt_MouseEnter;
            FPS_btn.MouseLeave += FPS_txt_MouseLeave;
            FPS_btn.MouseLeftButtonDown += FPS_txt_MouseLeftButtonDown;
            FPS_img = FindName("FPS_img") as System.Windows.Controls.Image;
            FPS_txt = FindName("FPS_txt") as Label;
            fps_reset = FindName("fps_reset") as System.Windows.Controls.Image;
            fps_reset.MouseEnter += fps_reset_MouseEnter;
            fps_reset.MouseLeave += fps_reset_MouseLeave;
            fps_reset.MouseLeftButtonDown += fps_reset_MouseLeftButtonDown;
            RTS_btn = FindName("RTS_btn") as Grid;
            RTS_btn.MouseEnter += RTS_btn_MouseEnter;
            RTS_btn.MouseLeave += RTS_btn_MouseLeave;
            RTS_btn.MouseLeftButtonDown += RTS_btn_MouseLeftButtonDown;
            RTS_img = FindName("RTS_img") as System.Windows.Controls.Image;
            RTS_txt = FindName("RTS_txt") as Label;
            rts_reset = FindName("rts_reset") as System.Windows.Controls.Image;
            rts_reset.MouseEnter += rts_reset_MouseEnter;
            rts_reset.MouseLeave += rts_reset_MouseLeave;
            rts_reset.MouseLeftButtonDown += rts_reset_MouseLeftButtonDown;
            Movie_btn = FindName("Movie_btn") as Grid;
            Movie_btn.MouseEnter += Movie_btn_MouseEnter;
            Movie_btn.MouseLeave += Movie_btn_MouseLeave;
            Movie_btn.MouseLeftButtonDown += Movie_btn_MouseLeftButtonDown;
            Movie_img = FindName("Movie_img") as System.Windows.Controls.Image;
            Movie_txt = FindName("Movie_txt") as Label;
            movie_reset = FindName("movie_reset") as System.Windows.Controls.Image;
            movie_reset.MouseEnter += movie_reset_MouseEnter;
            movie_reset.MouseLeave += movie_reset_MouseLeave;
            movie_reset.MouseLeftButtonDown += movie_reset_MouseLeftButtonDown;
            Reader_btn = FindName("Reader_btn") as Grid;
            Reader_btn.MouseEnter += Reader_btn_MouseEnter;
            Reader_btn.MouseLeave += Reader_btn_MouseLeave;
            Reader_btn.MouseLeftButtonDown += Reader_btn_MouseLeftButtonDown;
            Reader_img = FindName("Reader_img") as System.Windows.Controls.Image;
            Reader_txt = FindName("Reader_txt") as Label;
            reader_reset = FindName("reader_reset") as System.Windows.Controls.Image;
            reader_reset.MouseEnter += reader_reset_MouseEnter;
            reader_reset.MouseLeave += reader_reset_MouseLeave;
            reader_reset.MouseLeftButtonDown += reader_reset_MouseLeftButtonDown;
            Srgb_btn = FindName("Srgb_btn") as Grid;
            Srgb_btn.MouseEnter += Srgb_btn_MouseEnter;
            Srgb_btn.MouseLeave += Srgb_btn_MouseLeave;
            Srgb_btn.MouseLeftButtonDown += Srgb_btn_MouseLeftButtonDown;
            Srgb_img = FindName("Srgb_img") as System.Windows.Controls.Image;
            Srgb_txt = FindName("Srgb_txt") as Label;
            srgb_reset = FindName("srgb_reset") as System.Windows.Controls.Image;
            srgb_reset.MouseEnter += srgb_reset_MouseEnter;
            srgb_reset.MouseLeave += srgb_reset_MouseLeave;
            srgb_reset.MouseLeftButtonDown += srgb_reset_MouseLeftButtonDown;
            // Toteam_btn only takes a press, while hover is tracked on its two labels. Both labels
            // share the same enter and leave handlers, so moving the pointer from one label to the
            // other raises leave and then enter.
            Toteam_btn = FindName("Toteam_btn") as Grid;
            Toteam_btn.MouseLeftButtonDown += Toteam_btn_MouseLeftButtonDown;
            Toteam_img = FindName("Toteam_img") as System.Windows.Controls.Image;
            Toteam_txt = FindName("Toteam_txt") as Label;
            Toteam_txt.MouseEnter += Toteam_txt_MouseEnter;
            Toteam_txt.MouseLeave += Toteam_txt_MouseLeave;
            Toteam_txt2 = FindName("Toteam_txt2") as Label;
            Toteam_txt2.MouseEnter += Toteam_txt_MouseEnter;
            Toteam_txt2.MouseLeave += Toteam_txt_MouseLeave;
            // blank_btn and blank_img are only looked up, with no handlers.
            blank_btn = FindName("blank_btn") as Grid;
            blank_img = FindName("blank_img") as System.Windows.Controls.Image;

            // Each slider group follows one pattern: a Grid with hover handlers, a caption label,
            // a value label and a Slider. ValueChanged fires for each change, including a Value
            // set by code. LostMouseCapture fires when a drag releases capture, so one drag gives
            // many ValueChanged calls but one LostMouseCapture at the end.
            brightness_grp = FindName("brightness_grp") as Grid;
            brightness_grp.MouseEnter += brightness_grp_MouseEnter;
            brightness_grp.MouseLeave += brightness_grp_MouseLeave;
            brightness_label = FindName("brightness_label") as Label;
            Brightness_val = FindName("Brightness_val") as Label;
            Brightness_Slider = FindName("Brightness_Slider") as Slider;
            Brightness_Slider.ValueChanged += Brightness_Slider_ValueChanged;
            Brightness_Slider.LostMouseCapture += Brightness_Slider_LostMouseCapture;
            // aim_cover and, further down, sRGB_cover are only looked up here. They are Border
            // overlays that other code shows or hides.
            aim_cover = FindName("aim_cover") as Border;
            contrast_grp = FindName("contrast_grp") as Grid;
            contrast_grp.MouseEnter += contrast_grp_MouseEnter;
            contrast_grp.MouseLeave += contrast_grp_MouseLeave;
            contrast_label = FindName("contrast_label") as Label;
            Contrast_val = FindName("Contrast_val") as Label;
            Contrast_Slider = FindName("Contrast_Slider") as Slider;
            Contrast_Slider.ValueChanged += Contrast_Slider_ValueChanged;
            Contrast_Slider.LostMouseCapture += Contrast_Slider_LostMouseCapture;
            // sharpness_grp subscribes Leave before Enter, unlike the other groups. The order of
            // subscription has no effect, because each handler runs only for its own event.
            sharpness_grp = FindName("sharpness_grp") as Grid;
            sharpness_grp.MouseLeave += sharpness_grp_MouseLeave;
            sharpness_grp.MouseEnter += sharpness_grp_MouseEnter;
            sharpness_label = FindName("sharpness_label") as Label;
            Sharpness_val = FindName("Sharpness_val") as Label;
            Sharpness_Slider = FindName("Sharpness_Slider") as Slider;
            Sharpness_Slider.ValueChanged += Sharpness_Slider_ValueChanged;
            Sharpness_Slider.LostMouseCapture += Sharpness_Slider_LostMouseCapture;
            blackeq_grp = FindName("blackeq_grp") as Grid;
            blackeq_grp.MouseEnter += blackeq_grp_MouseEnter;
            blackeq_grp.MouseLeave += blackeq_grp_MouseLeave;
            blackeq_label = FindName("blackeq_label") as Label;
            BlackeQ_val = FindName("BlackeQ_val") as Label;
            BlackeQ_Slider = FindName("BlackeQ_Slider") as Slider;
            BlackeQ_Slider.ValueChanged += BlackeQ_Slider_ValueChanged;
            BlackeQ_Slider.LostMouseCapture += BlackeQ_Slider_LostMouseCapture;
            vibrance_grp = FindName("vibrance_grp") as Grid;
            vibrance_grp.MouseEnter += vibrance_grp_MouseEnter;
            vibrance_grp.MouseLeave += vibrance_grp_MouseLeave;
            colorv_label = FindName("colorv_label") as Label;
            Color_val = FindName("Color_val") as Label;
            Color_Slider = FindName("Color_Slider") as Slider;
            Color_Slider.ValueChanged += Color_Slider_ValueChanged;
            Color_Slider.LostMouseCapture += Color_Slider_LostMouseCapture;
            lowb_grp = FindName("lowb_grp") as Grid;
            lowb_grp.MouseEnter += lowb_grp_MouseEnter;
            lowb_grp.MouseLeave += lowb_grp_MouseLeave;
            lowb_label = FindName("lowb_label") as Label;
            LowBlueLight_val = FindName("LowBlueLight_val") as Label;
            LowBlueLight_Slider = FindName("LowBlueLight_Slider") as Slider;
            LowBlueLight_Slider.ValueChanged += LowBlueLight_Slider_ValueChanged;
            LowBlueLight_Slider.LostMouseCapture += LowBlueLight_Slider_LostMouseCapture;
            super_grp = FindName("super_grp") as Grid;
            super_grp.MouseEnter += super_grp_MouseEnter;
            super_grp.MouseLeave += super_grp_MouseLeave;
            super_label = FindName("super_label") as Label;
            SuperResolution_val = FindName("SuperResolution_val") as Label;
            SuperResolution_Slider = FindName("SuperResolution_Slider") as Slider;
            SuperResolution_Slider.ValueChanged += SuperResolution_Slider_ValueChanged;
            SuperResolution_Slider.LostMouseCapture += SuperResolution_Slider_LostMouseCapture;
            sRGB_cover = FindName("sRGB_cover") as Border;

            // Cross4 is an image that takes a press through CrossDef_MouseDownButtonDown. Cross1,
            // Cross2 and Cross3 are buttons whose Click all goes to Cross2_MouseDown, so that
            // handler must tell them apart by sender. Their images have separate handlers.
            cro4 = FindName("cro4") as Border;
            Cross4 = FindName("Cross4") as System.Windows.Controls.Image;
            Cross4.MouseLeftButtonDown += CrossDef_MouseLeftButtonDown;
            cro1 = FindName("cro1") as Border;
            Cross1 = FindName("Cross1") as Button;
            Cross1.Click += Cross2_MouseDown;
            Cross1_img = FindName("Cross1_img") as System.Windows.Controls.Image;
            Cross1_img.MouseEnter += Cross1_img_MouseEnter;
            Cross1_img.MouseLeave += Cross1_img_MouseLeave;
            Cross1_img.MouseLeftButtonDown += Cross1_img_MouseLeftButtonDown;
            cro2 = FindName("cro2") as Border;
            Cross2 = FindName("Cross2") as Button;
            Cross2.Click += Cross2_MouseDown;
            Cross2_img = FindName("Cross2_img") as System.Windows.Controls.Image;
            Cross2_img.MouseEnter += Cross2_img_MouseEnter;
            Cross2_img.MouseLeave += Cross2_img_MouseLeave;
            Cross2_img.MouseLeftButtonDown += Cross2_img_MouseLeftButtonDown;
            cro3 = FindName("cro3") as Border;
            Cross3 = FindName("Cross3") as Button;
            Cross3.Click += Cross2_MouseDown;
            Cross3_img = FindName("Cross3_img") as System.Windows.Controls.Image;
            Cross3_img.MouseEnter += Cross3_img_MouseEnter;
            Cross3_img.MouseLeave += Cross3_img_MouseLeave;
            Cross3_img.MouseLeftButtonDown += Cross3_img_MouseLeftButtonDown;
            // CrossEdit has its own Click handler, apart from the three crosshair buttons.
            CrossEdit = FindName("CrossEdit") as Button;
            CrossEdit.Click += Cross_Edit_Click;

            gamma_grp = FindName("gamma_grp") as Grid;
            gamma_grp.MouseEnter += gamma_grp_MouseEnter;
            gamma_grp.MouseLeave += gamma_grp_MouseLeave;
            gamma_label = FindName("gamma_label") as Label;
            // SelectionChanged on a ComboBox also fires when SelectedIndex or SelectedItem is set
            // by code, not only when the user picks an item. Code that sets these combos while
            // loading values triggers the handlers too.
            Gamma = FindName("Gamma") as ComboBox;
            Gamma.SelectionChanged += Gamma_SelectionChanged;
            colortmp_grp = FindName("colortmp_grp") as Grid;
            colortmp_grp.MouseEnter += colortmp_grp_MouseEnter;
            colortmp_grp.MouseLeave += colortmp_grp_MouseLeave;
            colortemp_label = FindName("colortemp_label") as Label;
            Color_temp = FindName("Color_temp") as ComboBox;
            Color_temp.SelectionChanged += Color_temp_SelectionChanged;
            // Color_temp also handles DropDownClosed. This fires every time the list closes, even
            // when the user closes it without changing the selection, so it runs more often than
            // SelectionChanged.
            Color_temp.DropDownClosed += Color_temp_DropDownClosed;
            overdrive_grp = FindName("overdrive_grp") as Grid;
            overdrive_grp.MouseEnter += overdrive_grp_MouseEnter;
            overdrive_grp.MouseLeave += overdrive_grp_MouseLeave;
            overdrive_label = FindName("overdrive_label") as Label;
            Overdriver = FindName("Overdriver") as ComboBox;
            Overdriver.SelectionChanged += Overdriver_SelectionChanged;
            sRGB_cover3 = FindName("sRGB_cover3") as Border;
            sRGB_cover4 = FindName("sRGB_cover4") as Border;
            // on_label and off_label are TextBoxes, not Labels. They are only looked up.
            on_label = FindName("on_label") as TextBox;
            off_label = FindName("off_label") as TextBox;
            ain_grp = FindName("ain_grp") as Grid;
            ain_grp.MouseLeave += ain_grp_MouseLeave;
            ain_grp.MouseEnter += ain_grp_MouseEnter;
            aim_label = FindName("aim_label") as Label;
            // Each On/Off pair sends both buttons to one handler, which must read the sender to
            // know which state was picked. The same pattern is used for DyAC, FreeSync, Crosshair,
            // PIP_PBP_ON, DASH, Refresh, GameTimer, Counter, ANC and AutoUpdate.
            DyAC_OnOff_on = FindName("DyAC_OnOff_on") as Button;
            DyAC_OnOff_on.Click += Dyac_OnOff_Click;
            DyAC_OnOff_off = FindName("DyAC_OnOff_off") as Button;
            DyAC_OnOff_off.Click += Dyac_OnOff_Click;
            Freesync_grp = FindName("Freesync_grp") as Grid;
            Freesync_grp.MouseEnter += Freesync_grp_MouseEnter;
            Freesync_grp.MouseLeave += Freesync_grp_MouseLeave;
            freesync_label = FindName("freesync_label") as Label;
            FreeSync_on = FindName("FreeSync_on") as Button;
            FreeSync_on.Click += FreeSync_Click;
            FreeSync_off = FindName("FreeSync_off") as Button;
            FreeSync_off.Click += FreeSync_Click;
            cross_grp = FindName("cross_grp") as Grid;
            cross_grp.MouseEnter += cross_grp_MouseEnter;
            cross_grp.MouseLeave += cross_grp_MouseLeave;
            crosshair_label = FindName("crosshair_label") as Label;
            Crosshair_on = FindName("Crosshair_on") as Button;
            Crosshair_on.Click += Crosshair_Click;
            Crosshair_off = FindName("Crosshair_off") as Button;
            Crosshair_off.Click += Crosshair_Click;

            pip_grp = FindName("pip_grp") as Grid;
            pip_grp.MouseEnter += pip_grp_MouseEnter;
            pip_grp.MouseLeave += pip_grp_MouseLeave;
            pip_label = FindName("pip_label") as Label;
            PIP_PBP_ON_on = FindName("PIP_PBP_ON_on") as Button;
            PIP_PBP_ON_on.Click += PIP_PBP_ON_Click;
            PIP_PBP_ON_off = FindName("PIP_PBP_ON_off") as Button;
            PIP_PBP_ON_off.Click += PIP_PBP_ON_Click;
            // PBP_OnOff and PIP_OnOff each have their own Click and their own hover pair, unlike
            // the shared On/Off pair just above.
            PBP_OnOff = FindName("PBP_OnOff") as Button;
            PBP_OnOff.Click += PBP_OnOff_Click;
            PBP_OnOff.MouseEnter += PBP_OnOff_MouseEnter;
            PBP_OnOff.MouseLeave += PBP_OnOff_MouseLeave;
            PIP_OnOff = FindName("PIP_OnOff") as Button;
            PIP_OnOff.Click += PIP_OnOff_Click;
            PIP_OnOff.MouseEnter += PIP_OnOff_MouseEnter;
            PIP_OnOff.MouseLeave += PIP_OnOff_MouseLeave;
            // The PIP source, size and location combos follow the group pattern: a hover Grid, a
            // caption label and a ComboBox whose selection handler runs on user and code changes.
            pipsource_grp = FindName("pipsource_grp") as Grid;
            pipsource_grp.MouseEnter += pipsource_grp_MouseEnter;
            pipsource_grp.MouseLeave += pipsource_grp_MouseLeave;
            pipsource_label = FindName("pipsource_label") as Label;
            PBPSource = FindName("PBPSource") as ComboBox;
            PBPSource.SelectionChanged += PBPSource_SelectionChanged;
            pipsize_grp = FindName("pipsize_grp") as Grid;
            pipsize_grp.MouseEnter += pipsize_grp_MouseEnter;
            pipsize_grp.MouseLeave += pipsize_grp_MouseLeave;
            pipsize_label = FindName("pipsize_label") as Label;
            PIP_Size = FindName("PIP_Size") as ComboBox;
            PIP_Size.SelectionChanged += PIP_Size_SelectionChanged;
            piplocation_grp = FindName("piplocation_grp") as Grid;
            piplocation_grp.MouseEnter += piplocation_grp_MouseEnter;
            piplocation_grp.MouseLeave += piplocation_grp_MouseLeave;
            piplocation_label = FindName("piplocation_label") as Label;
            PIP_Location = FindName("PIP_Location") as ComboBox;
            PIP_Location.SelectionChanged += PIP_Location_SelectionChanged;
            // PIP_cover is only looked up. DisplaySW and AudioSW each have a Click and a hover
            // pair.
            PIP_cover = FindName("PIP_cover") as Border;
            DisplaySW = FindName("DisplaySW") as Button;
            DisplaySW.Click += DisplaySW_Click;
            DisplaySW.MouseEnter += DisplaySW_MouseEnter;
            DisplaySW.MouseLeave += DisplaySW_MouseLeave;
            AudioSW = FindName("AudioSW") as Button;
            AudioSW.Click += AudioSW_Click;
            AudioSW.MouseEnter += AudioSW_MouseEnter;
            AudioSW.MouseLeave += AudioSW_MouseLeave;
            // HDR_Disable1 and TransBorder are Borders that are only looked up.
            HDR_Disable1 = FindName("HDR_Disable1") as Border;
            TransBorder = FindName("TransBorder") as Border;
            // linkap (a Label) and LinkAP (a Button) differ only in case. C# treats them as two
            // separate fields. LinkAP and LinkAP_img have separate handlers for one action reached
            // two ways, and LinkAP_EXE is a TextBlock that is only looked up.
            linkap = FindName("linkap") as Label;
            LinkAP = FindName("LinkAP") as Button;
            LinkAP.Click += LinkAP_Click;
            LinkAP_img = FindName("LinkAP_img") as System.Windows.Controls.Image;
            LinkAP_img.MouseLeftButtonDown += LinkAP_img_MouseLeftButtonDown;
            LinkAP_EXE = FindName("LinkAP_EXE") as TextBlock;

            // The dashboard page groups follow the same hover-Grid and caption-label pattern. The
            // on/off buttons share one handler per pair, and location and settings have their own
            // handlers.
            dash_on_off_grp = FindName("dash_on_off_grp") as Grid;
            dash_on_off_grp.MouseEnter += dash_on_off_grp_MouseEnter;
            dash_on_off_grp.MouseLeave += dash_on_off_grp_MouseLeave;
            dashboard_label = FindName("dashboard_label") as Label;
            DASH_On_on = FindName("DASH_On_on") as Button;
            DASH_On_on.Click += DASH_On_Click;
            DASH_On_off = FindName("DASH_On_off") as Button;
            DASH_On_off.Click += DASH_On_Click;
            location_grp = FindName("location_grp") as Grid;
            location_grp.MouseEnter += location_grp_MouseEnter;
            location_grp.MouseLeave += location_grp_MouseLeave;
            location_label = FindName("location_label") as Label;
            DASH_Location = FindName("DASH_Location") as ComboBox;
            DASH_Location.SelectionChanged += DASH_Location_SelectionChanged;
            set_grp = FindName("set_grp") as Grid;
            set_grp.MouseEnter += set_grp_MouseEnter;
            set_grp.MouseLeave += set_grp_MouseLeave;
            DashSet_label = FindName("DashSet_label") as Label;
            DashSet = FindName("DashSet") as Button;
            DashSet.Click += DashSet_Click;
            refresh_grp = FindName("refresh_grp") as Grid;
            refresh_grp.MouseEnter += refresh_grp_MouseEnter;
            refresh_grp.MouseLeave += refresh_grp_MouseLeave;
            refresh_label = FindName("refresh_label") as Label;
            Refresh_On_on = FindName("Refresh_On_on") as Button;
            Refresh_On_on.Click += Refresh_On_Click;
            Refresh_On_off = FindName("Refresh_On_off") as Button;
            Refresh_On_off.Click += Refresh_On_Click;
            timer_grp = FindName("timer_grp") as Grid;
            timer_grp.MouseEnter += timer_grp_MouseEnter;
            timer_grp.MouseLeave += timer_grp_MouseLeave;
            timer_label = FindName("timer_label") as Label;
            GameTimer_On_on = FindName("GameTimer_On_on") as Button;
            GameTimer_On_on.Click += GameTimer_On_Click;
            GameTimer_On_off = FindName("GameTimer_On_off") as Button;
            GameTimer_On_off.Click += GameTimer_On_Click;
            // CountUp and CountDown have separate handlers. Minute and Second hook hover directly
            // on the ComboBoxes and not on a wrapping Grid.
            up_label = FindName("up_label") as Label;
            CountUp = FindName("CountUp") as Button;
            CountUp.Click += CountUp_Click;
            down_label = FindName("down_label") as Label;
            CountDown = FindName("CountDown") as Button;
            CountDown.Click += CountDown_Click;
            Minute = FindName("Minute") as ComboBox;
            Minute.SelectionChanged += Minute_SelectionChanged;
            Minute.MouseEnter += Minute_MouseEnter;
            Minute.MouseLeave += Minute_MouseLeave;
            Second = FindName("Second") as ComboBox;
            Second.SelectionChanged += Second_SelectionChanged;
            Second.MouseEnter += Second_MouseEnter;
            Second.MouseLeave += Second_MouseLeave;
            counter_grp = FindName("counter_grp") as Grid;
            counter_grp.MouseEnter += counter_grp_MouseEnter;
            counter_grp.MouseLeave += counter_grp_MouseLeave;
            counter_label = FindName("counter_label") as Label;
            Counter_OnOff_on = FindName("Counter_OnOff_on") as Button;
            Counter_OnOff_on.Click += Counter_OnOff_Click;
            Counter_OnOff_off = FindName("Counter_OnOff_off") as Button;
            Counter_OnOff_off.Click += Counter_OnOff_Click;
            counterlocation_grp = FindName("counterlocation_grp") as Grid;
            counterlocation_grp.MouseEnter += counterlocation_grp_MouseEnter;
            counterlocation_grp.MouseLeave += counterlocation_grp_MouseLeave;
            counterlocation_label = FindName("counterlocation_label") as Label;
            // SelteviaLocation is the last control of the counter group, and its SelectionChanged
            // follows the rules for the combos above.
            SelteviaLocation = FindName("SelteviaLocation") as ComboBox;
            SelteviaLocation.SelectionChanged += SelteviaLocation_SelectionChanged;

            // Hotkey page elements. The seltevia images, the func and hk2 labels and both list
            // views are only looked up.
            grid2_2 = FindName("grid2_2") as Grid;
            HOTKEY_border = FindName("HOTKEY_border") as Border;
            // HotKey_Add is an image, so it has no Click. The left-button press runs
            // ADD_Button_Click and the release runs a separate handler, so one full click raises
            // both in that order.
            HotKey_Add = FindName("HotKey_Add") as System.Windows.Controls.Image;
            HotKey_Add.MouseLeftButtonDown += ADD_Button_Click;
            HotKey_Add.MouseEnter += HotKey_Add_MouseEnter;
            HotKey_Add.MouseLeave += HotKey_Add_MouseLeave;
            HotKey_Add.MouseLeftButtonUp += HotKey_Add_MouseLeftButtonUp;
            seltevia_left = FindName("seltevia_left") as System.Windows.Controls.Image;
            seltevia_right = FindName("seltevia_right") as System.Windows.Controls.Image;
            func = FindName("func") as Label;
            hk2 = FindName("hk2") as Label;
            left_HotKeyListView = FindName("left_HotKeyListView") as ListView;
            HotKeyList = FindName("HotKeyList") as ListView;

            // Input page. Each input source and audio source button has its own Click handler, so
            // none of them has to check the sender.
            grid2_3 = FindName("grid2_3") as Grid;
            input_label = FindName("input_label") as Label;
            hdmi1 = FindName("hdmi1") as Button;
            hdmi1.Click += hdmi1_Click;
            hdmi2 = FindName("hdmi2") as Button;
            hdmi2.Click += hdmi2_Click;
            DP = FindName("DP") as Button;
            DP.Click += DP_Click;
            TC = FindName("TC") as Button;
            TC.Click += TC_Click;
            audiosource_label = FindName("audiosource_label") as Label;
            hdmi_DP = FindName("hdmi_DP") as Button;
            hdmi_DP.Click += hdmi_DP_Click;
            usb = FindName("usb") as Button;
            usb.Click += usb_Click;
            auto_dt = FindName("auto_dt") as Button;
            auto_dt.Click += auto_dt_Click;
            osdtrans = FindName("osdtrans") as Label;
            // The five transparency images trans0 to trans80 each get their own enter, leave and
            // press handlers. They do not share one handler.
            trans0 = FindName("trans0") as System.Windows.Controls.Image;
            trans0.MouseEnter += trans0_MouseEnter;
            trans0.MouseLeave += trans0_MouseLeave;
            trans0.MouseLeftButtonDown += trans0_MouseLeftButtonDown;
            trans20 = FindName("trans20") as System.Windows.Controls.Image;
            trans20.MouseEnter += trans20_MouseEnter;
            trans20.MouseLeave += trans20_MouseLeave;
            trans20.MouseLeftButtonDown += trans20_MouseLeftButtonDown;
            trans40 = FindName("trans40") as System.Windows.Controls.Image;
            trans40.MouseEnter += trans40_MouseEnter;
            trans40.MouseLeave += trans40_MouseLeave;
            trans40.MouseLeftButtonDown += trans40_MouseLeftButtonDown;
            trans60 = FindName("trans60") as System.Windows.Controls.Image;
            trans60.MouseEnter += trans60_MouseEnter;
            trans60.MouseLeave += trans60_MouseLeave;
            trans60.MouseLeftButtonDown += trans60_MouseLeftButtonDown;
            trans80 = FindName("trans80") as System.Windows.Controls.Image;
            trans80.MouseEnter += trans80_MouseEnter;
            trans80.MouseLeave += trans80_MouseLeave;
            trans80.MouseLeftButtonDown += trans80_MouseLeftButtonDown;
            osddt = FindName("osddt") as Label;
            display_time_val = FindName("display_time_val") as Label;
            display_time_sec = FindName("display_time_sec") as Label;
            // display_time uses the same ValueChanged and LostMouseCapture pairing as the picture
            // sliders, with display_time_val and display_time_sec as labels.
            display_time = FindName("display_time") as Slider;
            display_time.ValueChanged += display_time_ValueChanged;
            display_time.LostMouseCapture += display_time_LostMouseCapture;
            // The three LED buttons each get their own Click handler. bord, quicksw and monitor_on
            // are only looked up.
            led = FindName("led") as Label;
            led_off = FindName("led_off") as Button;
            led_off.Click += led_off_Click;
            led_medium = FindName("led_medium") as Button;
            led_medium.Click += led_medium_Click;
            led_high = FindName("led_high") as Button;
            led_high.Click += led_high_Click;
            bord = FindName("bord") as Border;
            quicksw = FindName("quicksw") as Label;
            monitor_on = FindName("monitor_on") as System.Windows.Controls.Image;
            // The Freq label and the Freq_Selection combo share the same hover handlers, so
            // hovering either raises them. Moving from the label onto the combo raises leave and
            // then enter. Resolution_label and Resolution are wired the same way.
            Freq = FindName("Freq") as Label;
            Freq.MouseEnter += Freq_Selection_MouseEnter;
            Freq.MouseLeave += Freq_Selection_MouseLeave;
            Freq_Selection = FindName("Freq_Selection") as ComboBox;
            Freq_Selection.SelectionChanged += Freq_Selection_SelectionChanged;
            Freq_Selection.MouseEnter += Freq_Selection_MouseEnter;
            Freq_Selection.MouseLeave += Freq_Selection_MouseLeave;
            Resolution_label = FindName("Resolution_label") as Label;
            Resolution_label.MouseEnter += Resolution_MouseEnter;
            Resolution_label.MouseLeave += Resolution_MouseLeave;
            Resolution = FindName("Resolution") as ComboBox;
            Resolution.SelectionChanged += Resolution_SelectionChanged;
            Resolution.MouseEnter += Resolution_MouseEnter;
            Resolution.MouseLeave += Resolution_MouseLeave;
            // The ok_m and X*_m images are only looked up. Their images are shown alongside the
            // four priofile combos below.
            ok_m = FindName("ok_m") as System.Windows.Controls.Image;
            Xup_m = FindName("Xup_m") as System.Windows.Controls.Image;
            Xdw_m = FindName("Xdw_m") as System.Windows.Controls.Image;
            Xleft_m = FindName("Xleft_m") as System.Windows.Controls.Image;
            Xright_m = FindName("Xright_m") as System.Windows.Controls.Image;
            // The four priofile combos (up, left, right, down) each have a selection handler and a
            // hover pair, one per direction.
            up_priofile = FindName("up_priofile") as ComboBox;
            up_priofile.SelectionChanged += up_priofile_SelectionChanged;
            up_priofile.MouseEnter += up_priofile_MouseEnter;
            up_priofile.MouseLeave += up_priofile_MouseLeave;
            left_priofile = FindName("left_priofile") as ComboBox;
            left_priofile.SelectionChanged += left_priofile_SelectionChanged;
            left_priofile.MouseEnter += left_priofile_MouseEnter;
            left_priofile.MouseLeave += left_priofile_MouseLeave;
            right_priofile = FindName("right_priofile") as ComboBox;
            right_priofile.SelectionChanged += right_priofile_SelectionChanged;
            right_priofile.MouseEnter += right_priofile_MouseEnter;
            right_priofile.MouseLeave += right_priofile_MouseLeave;
            down_priofile = FindName("down_priofile") as ComboBox;
            down_priofile.SelectionChanged += down_priofile_SelectionChanged;
            down_priofile.MouseEnter += down_priofile_MouseEnter;
            down_priofile.MouseLeave += down_priofile_MouseLeave;

            // ANC page. The ANC on/off pair shares a handler, while the five noise-level buttons
            // each have their own. The labels Vh, H, Med, Low and Vl are only looked up.
            grid2_4 = FindName("grid2_4") as Grid;
            anc_label = FindName("anc_label") as Label;
            ANC_on = FindName("ANC_on") as Button;
            ANC_on.Click += ANC_Click;
            ANC_off = FindName("ANC_off") as Button;
            ANC_off.Click += ANC_Click;
            ncl_label = FindName("ncl_label") as Label;
            Vh = FindName("Vh") as Label;
            H = FindName("H") as Label;
            Med = FindName("Med") as Label;
            Low = FindName("Low") as Label;
            Vl = FindName("Vl") as Label;
            VeryStrong = FindName("VeryStrong") as Button;
            VeryStrong.Click += VeryStrong_Click;
            Strong = FindName("Strong") as Button;
            Strong.Click += Strong_Click;
            MediumNC = FindName("MediumNC") as Button;
            MediumNC.Click += MediumNC_Click;
            Week = FindName("Week") as Button;
            Week.Click += Week_Click;
            VeryWeek = FindName("VeryWeek") as Button;
            VeryWeek.Click += VeryWeek_Click;
            position_label = FindName("position_label") as Label;
            // The mic indicator images and their labels are only looked up. Headset, Mic_user and
            // Mic_monitor buttons each have a Click handler, and head_b, mic2_b and mic3_b labels
            // take a left-button press.
            headset_mic1_on = FindName("headset_mic1_on") as System.Windows.Controls.Image;
            mic2_on = FindName("mic2_on") as System.Windows.Controls.Image;
            mic3_on = FindName("mic3_on") as System.Windows.Controls.Image;
            headset_mic1 = FindName("headset_mic1") as Label;
            mic2 = FindName("mic2") as Label;
            mic3 = FindName("mic3") as Label;
            Headset = FindName("Headset") as Button;
            Headset.Click += Headset_Click;
            Mic_user = FindName("Mic_user") as Button;
            Mic_user.Click += Mic_user_Click;
            Mic_monitor = FindName("Mic_monitor") as Button;
            Mic_monitor.Click += Mic_monitor_Click;
            head_b = FindName("head_b") as Label;
            head_b.MouseLeftButtonDown += head_b_MouseLeftButtonDown;
            mic2_b = FindName("mic2_b") as Label;
            mic2_b.MouseLeftButtonDown += mic2_b_MouseLeftButtonDown;
            mic3_b = FindName("mic3_b") as Label;
            mic3_b.MouseLeftButtonDown += mic3_b_MouseLeftButtonDown;

            // KVM page. The Type-B and Type-C images and kvm_right are only looked up.
            grid2_50 = FindName("grid2_50") as Grid;
            kvm_right = FindName("kvm_right") as System.Windows.Controls.Image;
            TypeB_img = FindName("TypeB_img") as System.Windows.Controls.Image;
            TypeC_img = FindName("TypeC_img") as System.Windows.Controls.Image;
            TypeB_cnt_img = FindName("TypeB_cnt_img") as System.Windows.Controls.Image;
            TypeC_cnt_img = FindName("TypeC_cnt_img") as System.Windows.Controls.Image;
            // KVMSW_btn handles both press and release as well as hover, so one click runs the
            // down handler and then the up handler.
            KVMSW_btn = FindName("KVMSW_btn") as Grid;
            KVMSW_btn.MouseEnter += KVMSW_btn_MouseEnter;
            KVMSW_btn.MouseLeave += KVMSW_btn_MouseLeave;
            KVMSW_btn.MouseLeftButtonDown += KVMSW_btn_MouseLeftButtonDown;
            KVMSW_btn.MouseLeftButtonUp += KVMSW_btn_MouseLeftButtonUp;
            KVMSW_img = FindName("KVMSW_img") as System.Windows.Controls.Image;
            KVMSW_txt = FindName("KVMSW_txt") as Label;
            // KVMB and KVMC follow the combo pattern, each inside its own hover Grid.
            KVMB_grp = FindName("KVMB_grp") as Grid;
            KVMB_grp.MouseEnter += KVMB_grp_MouseEnter;
            KVMB_grp.MouseLeave += KVMB_grp_MouseLeave;
            KVMB = FindName("KVMB") as ComboBox;
            KVMB.SelectionChanged += KVMB_SelectionChanged;
            KVMC_grp = FindName("KVMC_grp") as Grid;
            KVMC_grp.MouseEnter += KVMC_grp_MouseEnter;
            KVMC_grp.MouseLeave += KVMC_grp_MouseLeave;
            KVMC = FindName("KVMC") as ComboBox;
            KVMC.SelectionChanged += KVMC_SelectionChanged;

            // About page. Most labels here are only looked up, for code to fill with model and
            // version text.
            grid2_5 = FindName("grid2_5") as Grid;
            osdsidekick_label = FindName("osdsidekick_label") as Label;
            monitorfw = FindName("monitorfw") as Label;
            warnning = FindName("warnning") as Label;
            about_border = FindName("about_border") as Border;
            build_label = FindName("build_label") as Label;
            SoftwareBuild = FindName("SoftwareBuild") as Label;
            MName = FindName("MName") as Label;
            ModelName = FindName("ModelName") as Label;
            last_ap_ver = FindName("last_ap_ver") as Label;
            LastSoftwareBuild = FindName("LastSoftwareBuild") as Label;
            // AP_LiveUpdate has its own Click, and AutoUpdate on/off share one handler.
            AP_LiveUpdate = FindName("AP_LiveUpdate") as Button;
            AP_LiveUpdate.Click += AP_LiveUpdate_Click;
            UpdateAPTime = FindName("UpdateAPTime") as Label;
            autoupdate_label = FindName("autoupdate_label") as Label;
            AutoUpdate_on = FindName("AutoUpdate_on") as Button;
            AutoUpdate_on.Click += AutoUpdate_Click;
            AutoUpdate_off = FindName("AutoUpdate_off") as Button;
            AutoUpdate_off.Click += AutoUpdate_Click;
            fw_label = FindName("fw_label") as Label;
            FirmwareVer = FindName("FirmwareVer") as Label;
            last_fw_label = FindName("last_fw_label") as Label;
            last_FirmwareVer = FindName("last_FirmwareVer") as Label;
            // The firmware buttons (download, browse and update) each have their own Click
            // handler. firmware_file is a TextBlock that is only looked up.
            fw_download = FindName("fw_download") as Button;
            fw_download.Click += fw_download_Click;
            UpdateFWTime = FindName("UpdateFWTime") as Label;
            fw_browse = FindName("fw_browse") as Button;
            fw_browse.Click += fw_browse_Click;
            fw_update = FindName("fw_update") as Button;
            fw_update.Click += fw_update_Click;
            firmware_file = FindName("firmware_file") as TextBlock;
            // flash_disable_cover, progress_flash and flash_time are looked up last and get no
            // handlers. Code elsewhere updates them during a firmware flash.
            flash_disable_cover = FindName("flash_disable_cover") as Border;
            progress_flash = FindName("progress_flash") as ProgressBar;
            flash_time = FindName("flash_time") as TextBlock;
        }
    }
}
