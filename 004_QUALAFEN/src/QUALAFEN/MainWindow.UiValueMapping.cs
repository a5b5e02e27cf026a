/*
 * Reads monitor settings through GetOSD and turns the returned 16-bit values into WPF control
 * state. Most settings come as a pair: a reader that fills a small command array and returns
 * GetOSD's reply, and a _show method that maps a value onto selection indices, enabled flags and
 * highlight brushes taken from Col_Sel. The PIP/PBP _show method makes a further device read, and
 * the dashboard _show method stops and starts background threads and timer1. The transparency
 * _show method hands off to Trans, which keeps the trans*_click fields in step with the
 * highlighted image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Management;

using System.Threading;
using System.Windows.Threading;

namespace QUALAFEN
{
	public partial class MainWindow : Window
	{
		#region UI value mapping
		/// <summary>
		/// The device value is used directly as the combo index, so its range must match the order
		/// of the Overdriver items.
		/// </summary>
		public void GetCurrentOverDriver_show(UInt16 value)
		{
			Overdriver.SelectedIndex = value;
		}

		/// <summary>
		/// Every reader here uses the same pattern: a 3-byte array with only cmd[0] and cmd[1]
		/// filled. The first argument to GetOSD matches that count of filled bytes. The second byte
		/// is what tells the readers apart.
		/// </summary>
		public UInt16 GetCurrentOverDriver()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x09;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// Zero selects the off button and any nonzero value selects the on button; the selected
		/// button gets Col_Sel.Foreground and the other gets Col_Sel.Background.
		/// </summary>
		public void GetCurrentCrosshair_show(UInt16 value)
		{
			if (value == 0)
			{
				Crosshair_off.Background = Col_Sel.Foreground;
				Crosshair_on.Background = Col_Sel.Background;
				crosshair_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else
			{
				Crosshair_on.Background = Col_Sel.Foreground;
				Crosshair_off.Background = Col_Sel.Background;
				crosshair_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
		}

		public UInt16 GetCurrentCrosshair()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x37;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This uses the same two-state scheme as the crosshair: 0 means off and every nonzero
		/// value means on.
		/// </summary>
		public void GetCurrentFreeSync_show(UInt16 value)
		{
			if (value == 0)
			{
				FreeSync_off.Background = Col_Sel.Foreground;
				FreeSync_on.Background = Col_Sel.Background;
				freesync_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else
			{
				FreeSync_on.Background = Col_Sel.Foreground;
				FreeSync_off.Background = Col_Sel.Background;
				freesync_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
		}

		public UInt16 GetCurrentFreeSync()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x0C;
			return GetOSD(2, cmd);
		}



		/// <summary>
		/// Zero turns the whole picture-in-picture group off. A nonzero value turns it on, and 1 or
		/// 2 then picks which of the two modes is highlighted.
		/// </summary>
		public void GetCurrentPIP_PBP_ON_OFF_show(UInt16 value)
		{
			if (value == 0)
			{
				PIP_PBP_ON_off.Background = Col_Sel.Foreground;
				PIP_PBP_ON_on.Background = Col_Sel.Background;
				pip_label.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);

				// In the off state every sub-control is disabled and TransBorder is shown over
				// them, so none of them can be changed until a nonzero value arrives.
				PBP_OnOff.Background = Col_Sel.Background;
				PIP_OnOff.Background = Col_Sel.Background;
				PBP_OnOff.IsEnabled = false;
				PIP_OnOff.IsEnabled = false;
				PIP_Size.IsEnabled = false;
				PBPSource.IsEnabled = false;
				PIP_Location.IsEnabled = false;
				DisplaySW.IsEnabled = false;
				AudioSW.IsEnabled = false;
				TransBorder.Visibility = Visibility.Visible;
			}
			else
			{
				// Only the on branch writes PIP_PBP_on_off_flag; the off branch leaves it as it
				// was.
				PIP_PBP_on_off_flag = 1;
				
				PIP_PBP_ON_on.Background = Col_Sel.Foreground;
				PIP_PBP_ON_off.Background = Col_Sel.Background;
				pip_label.Foreground = Col_Sel.Foreground;
				PBP_OnOff.IsEnabled = true;
				PIP_OnOff.IsEnabled = true;
				PIP_Size.IsEnabled = true;
				PBPSource.IsEnabled = true;
				DisplaySW.IsEnabled = true;
				AudioSW.IsEnabled = true;
				PIP_Location.IsEnabled = true;
				TransBorder.Visibility = Visibility.Hidden;
				DisplaySW.Opacity = 1.0;
				AudioSW.Opacity = 1.0;
				
			
				
				// For a value above 2, neither mode branch runs, so PIP_OnOff and PBP_OnOff keep
				// whatever backgrounds they already had.
				if (value == 1)
				{
					PBP_OnOff.Background = Col_Sel.Background;
					PIP_OnOff.Background = Col_Sel.Foreground;
					PIP_OnOff.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				}
				else if (value == 2)
				{
					PIP_OnOff.Background = Col_Sel.Background;
					PBP_OnOff.Background = Col_Sel.Foreground;
					PBP_OnOff.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					PIP_cover.Visibility = Visibility.Visible;
				}
					
				
				// The source is fetched from the device here, not passed in, so every on-state
				// refresh costs one more GetOSD round trip.
				GetUIValue.CurrentPBPSouce = GetCurrentPBPSouce();
				// The handler is detached so that setting SelectedIndex from device data does not
				// run PBPSource_SelectionChanged; it is attached again after the switch on every
				// path.
				PBPSource.SelectionChanged -= PBPSource_SelectionChanged;

				// When Soc_Model starts with 'M', sources 0 to 3 are mapped; otherwise only 0 to 2
				// are. A value outside the mapped range leaves the current selection unchanged;
				// for example, 3 on a non-'M' model does nothing.
				if(Soc_Model[0] =='M')
				{
					switch (GetUIValue.CurrentPBPSouce)
					{
						case 00:
							PBPSource.SelectedIndex = 0;
							break;
						case 01:
							PBPSource.SelectedIndex = 1;
							break;
						case 02:
							PBPSource.SelectedIndex = 2;
							break;
                        case 03:
							PBPSource.SelectedIndex = 3;
							break;
					}
				}
				else
				{
					switch (GetUIValue.CurrentPBPSouce)
					{
						case 00:
							PBPSource.SelectedIndex = 0;
							break;
						case 01:
							PBPSource.SelectedIndex = 1;
							break;
						case 02:
							PBPSource.SelectedIndex = 2;
							break;
					}
				}
				PBPSource.SelectionChanged += PBPSource_SelectionChanged;

			}
		}

		public UInt16 GetCurrentPIP_PBP_ON_OFF()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x0E;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This mapping matches the one inside the PIP/PBP method, but the handler stays attached
		/// here. If the index actually changes, PBPSource_SelectionChanged is raised.
		/// </summary>
		public void GetCurrentPBPSouce_show(UInt16 value)
		{
		                       
			if(Soc_Model[0] =='M')
			{
				switch (value)
				{
					case 00:
						PBPSource.SelectedIndex = 0;
						break;
					case 01:
						PBPSource.SelectedIndex = 1;
						break;
					case 02:
						PBPSource.SelectedIndex = 2;
						break;
                    case 03:
						PBPSource.SelectedIndex = 3;
						break;
				}
			}
			else
			{
				switch (value)
				{
					case 00:
						PBPSource.SelectedIndex = 0;
						break;
					case 01:
						PBPSource.SelectedIndex = 1;
						break;
					case 02:
						PBPSource.SelectedIndex = 2;
						break;
				}
			}
		}

		public UInt16 GetCurrentPBPSouce()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x0F;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// Only 0 and 1 are handled. Any other value leaves DisplaySW styled as it was.
		/// </summary>
		public void GetCurrentPBPDisplaySW_show(UInt16 value)
		{
			if (value == 0)
			{
				DisplaySW.Background = Col_Sel.Background;
				DisplaySW.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else if (value == 1)
			{
				DisplaySW.Background = Col_Sel.Foreground;
				DisplaySW.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
			}
		}

		public UInt16 GetCurrentPBPDisplaySW()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x10;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// Only the background changes here; unlike DisplaySW, the foreground is never touched.
		/// </summary>
		public void GetCurrentPBPAudioSW_show(UInt16 value)
		{
			if (value == 0)
			{
				AudioSW.Background = Col_Sel.Background;
			}
			else if (value == 1)
			{
				AudioSW.Background = Col_Sel.Foreground;
			}
		}

		public UInt16 GetCurrentPBPAudioSW()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x13;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// The mapping is reversed: device 0 becomes item 2, 1 stays 1, and 2 becomes item 0. Any
		/// other value leaves the selection unchanged.
		/// </summary>
		public void GetCurrentPIPSize_show(UInt16 value)
		{
			switch (value)
			{
				case 0:
					PIP_Size.SelectedIndex = 2;
					break;
				case 1:
					PIP_Size.SelectedIndex = 1;
					break;
				case 2:
					PIP_Size.SelectedIndex = 0;
					break;
			}
		}

		public UInt16 GetCurrentPIPSize()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x14;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// The raw value is the index, so the device order and the PIP_Location item order must
		/// match.
		/// </summary>
		public void GetCurrentPIPLocation_show(UInt16 value)
		{
			PIP_Location.SelectedIndex = value;
		}

		public UInt16 GetCurrentPIPLocation()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x15;
			return GetOSD(2, cmd);
		}
		
		/// <summary>
		/// Zero switches the dashboard off and any nonzero value switches it on. Both branches
		/// first stop a Dash_thread that is still alive.
		/// </summary>
		public void GetCurrentDASHOn_show(UInt16 value)
		{
			if (value == 0)
			{
				DASH_On_off.Background = Col_Sel.Foreground;
				DASH_On_on.Background = Col_Sel.Background;
				dashboard_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));

				// Join waits until the aborted thread has ended before timer1 is stopped and
				// timer1_is_running is cleared.
				if (Dash_thread != null && Dash_thread.IsAlive)
				{
					Dash_thread.Abort();
                    Dash_thread.Join();
					timer1.Stop();
					timer1_is_running = 0;
				}
			}
			else
			{
				DASH_On_on.Background = Col_Sel.Foreground;
				DASH_On_off.Background = Col_Sel.Background;
				dashboard_label.Foreground = Col_Sel.Foreground;

				if (Dash_thread != null && Dash_thread.IsAlive)
				{
					Dash_thread.Abort();
                    Dash_thread.Join();
					timer1.Stop();
					timer1_is_running = 0;
				}
				// A fresh DPI_thread and Dash_thread are created on each on-refresh. Both are
				// background threads, so neither keeps the process alive when the window closes.
				DPI_thread = new Thread(dpi_support_func);

				DPI_thread.IsBackground = true;	
				DPI_thread.Start();
				
				Dash_thread = new Thread(MyBackgroundTask);
				Dash_thread.IsBackground = true;
				Dash_thread.Start();
			}
		}

		public UInt16 GetCurrentDASHOn()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x18;
			return GetOSD(2, cmd);
		}


		/// <summary>
		/// The single object parameter fits a callback that takes a state argument; the state is
		/// ignored and Get_SIV is called.
		/// </summary>
		private void _do(object state)
		{
			Get_SIV();
		}

		
		
		/// <summary>
		/// The raw value is used as the DASH_Location index.
		/// </summary>
		public void GetCurrentDASHLocation_show(UInt16 value)
		{
			DASH_Location.SelectedIndex=value;
		}

		public UInt16 GetCurrentDASHLocation()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x19;
			return GetOSD(2, cmd);
		}

		public void GetCurrentRefreshOn_show(UInt16 value)
		{
			if (value == 0)
			{
				Refresh_On_off.Background = Col_Sel.Foreground;
				Refresh_On_on.Background = Col_Sel.Background;
				refresh_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else
			{
				Refresh_On_on.Background = Col_Sel.Foreground;
				Refresh_On_off.Background = Col_Sel.Background;
				refresh_label.Foreground = Col_Sel.Foreground;
			}
		}

		/// <summary>
		/// A reply above 1 is outside the on/off range, so the read is repeated once. The second
		/// reply is returned whatever it is.
		/// </summary>
		public UInt16 GetCurrentRefreshOn()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x22;
			UInt16 value = GetOSD(2, cmd);
			if (value > 1)
			{
				value = GetOSD(2, cmd);
			}
			return value;
		}

		/// <summary>
		/// 1 selects count up and 2 selects count down; any other value leaves both buttons as they
		/// were. The selected button gets white for both background and foreground.
		/// </summary>
		public void GetCurrentCounter_UP_Dwon_show(UInt16 value)
		{
			if (value == 1)
			{
				CountUp.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountUp.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountDown.Background = Col_Sel.Background;
				CountDown.Foreground = Col_Sel.Background;
				up_label.Foreground = Col_Sel.Foreground;
				down_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else if (value == 2)
			{
				CountDown.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountDown.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountUp.Background = Col_Sel.Background;
				CountUp.Foreground = Col_Sel.Background;
				down_label.Foreground = Col_Sel.Foreground;
				up_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
		}

		/// <summary>
		/// Values above 2 fall outside 0 to 2, so the read is tried once more and the second reply
		/// is returned.
		/// </summary>
		public UInt16 GetCurrentCounter_UP_Dwon()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x23;
			UInt16 value = GetOSD(2, cmd);
			if (value > 2)
			{
				value = GetOSD(2, cmd);
			}
			return value;
		}

		/// <summary>
		/// Zero turns the game timer off; 1 and 2 turn it on and pick count up or count down,
		/// matching GetCurrentCounter_UP_Dwon_show.
		/// </summary>
		public void GetCurrentGameTimer_On_show(UInt16 value)
		{
			if (value == 0)
			{
				GameTimer_On_off.Background = Col_Sel.Foreground;
				GameTimer_On_on.Background = Col_Sel.Background;
				timer_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				
				// When the timer is off, the direction buttons are reset to the count-up look,
				// whatever direction was shown before.
				CountUp.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountUp.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				CountDown.Background = Col_Sel.Background;
				CountDown.Foreground = Col_Sel.Background;
				up_label.Foreground = Col_Sel.Foreground;
				down_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));

			}
			else
			{
				// Only this branch sets IsEnabled on the direction buttons; the off branch
				// restyles them without changing it.
				CountDown.IsEnabled = true;
				CountUp.IsEnabled = true;

				GameTimer_On_on.Background = Col_Sel.Foreground;
				GameTimer_On_off.Background = Col_Sel.Background;
				timer_label.Foreground = Col_Sel.Foreground;
				if (value == 1)
				{
					CountUp.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					CountUp.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
					CountDown.Foreground = Col_Sel.Background;
					CountDown.Background = Col_Sel.Background;
					up_label.Foreground = Col_Sel.Foreground;
					down_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				}
				else if (value == 2)
				{
					CountDown.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
					CountDown.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					CountUp.Background = Col_Sel.Background;
					CountUp.Foreground = Col_Sel.Background;
					down_label.Foreground = Col_Sel.Foreground;
					up_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				}
			}
		}

		/// <summary>
		/// This sends the same command byte, 0x23, as GetCurrentCounter_UP_Dwon, so its result uses
		/// that 0/1/2 scale. A reply of 2 also triggers a game timer read before returning.
		/// </summary>
		public UInt16 GetCurrentGameTimer_On()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x23;
			UInt16 value = GetOSD(2, cmd);
			if (value == 2)
			{
				GetCurrentGameTimer();
			}
			return value;
		}

		/// <summary>
		/// Zero means off and any nonzero value means on. The label turns gray for off and takes
		/// Col_Sel.Foreground for on.
		/// </summary>
		public void GetCurrentCounter_OnOff_show(UInt16 value)
		{
			if (value == 0)
			{
				Counter_OnOff_off.Background = Col_Sel.Foreground;
				Counter_OnOff_on.Background = Col_Sel.Background;
				counter_label.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else
			{
				Counter_OnOff_on.Background = Col_Sel.Foreground;
				Counter_OnOff_off.Background = Col_Sel.Background;
				counter_label.Foreground = Col_Sel.Foreground;
			}
		}

		/// <summary>
		/// Any reply above 1 leads to one more read, and that second value is returned whatever it
		/// is.
		/// </summary>
		public UInt16 GetCurrentCounter_OnOff()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x28;
			UInt16 value = GetOSD(2, cmd);
			if (value > 1)
			{
				value = GetOSD(2, cmd);
			}
			return value;
		}

		/// <summary>
		/// No _show counterpart exists for this reader; it returns GetOSD's reply as it stands.
		/// </summary>
		public UInt16 GetCurrentCounter_value()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x29;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// The high byte is a category and the low byte is an index inside that category. Category
		/// 1 items follow the category 0 items in the combo, three places later. Any other category
		/// leaves the selection unchanged.
		/// </summary>
		public void GetCurrentSelteviaLocation_show(UInt16 value)
		{
			UInt16 Index = 0;
			Index = (UInt16)(value & 0xFF);

			UInt16 Category = 0;
			Category = (UInt16)((value & 0xFF00) >> 8);

			if (Category == 0)
			{
				// With category 0 the high byte is zero, so the whole value equals the low-byte
				// index.
				SelteviaLocation.SelectedIndex = (value);
			}
			else if (Category == 1)
			{
				// For example, 0x0102 gives category 1 and index 2, so SelectedIndex becomes 2 + 3
				// = 5.
				value = Index;
				value = (UInt16)(value + 3);
				SelteviaLocation.SelectedIndex = (value);
			}


		}

		public UInt16 GetCurrentSelteviaLocation()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x2B;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// Each case restyles all three input buttons, so exactly one is highlighted for 0, 1 or 2.
		/// Any other value changes nothing.
		/// </summary>
		public void GetCurrentBrightnessInput_show(UInt16 value)
		{
			switch (value)
			{
				case 0:
					DP.Background = Col_Sel.Foreground;
					DP.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					hdmi1.Background = Col_Sel.Background;
					hdmi1.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					hdmi2.Background = Col_Sel.Background;
					hdmi2.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					break;
				case 1:
					hdmi1.Background = Col_Sel.Foreground;
					hdmi1.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					hdmi2.Background = Col_Sel.Background;
					hdmi2.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					DP.Background = Col_Sel.Background;
					DP.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					break;
				case 2:
					hdmi2.Background = Col_Sel.Foreground;
					hdmi2.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					hdmi1.Background = Col_Sel.Background;
					hdmi1.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					DP.Background = Col_Sel.Background;
					DP.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
					break;
			}
		}

		/// <summary>
		/// Only the chosen button is restyled. The other buttons keep whatever look they already
		/// had.
		/// </summary>
		public void GetCurrentAudioInput_show(UInt16 value)
		{
			if (value == 0)
			{
				hdmi_DP.Background = Col_Sel.Foreground;
				hdmi_DP.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
			}
			else if (value == 1)
			{
				usb.Background = Col_Sel.Foreground;
				usb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
			}
			else if (value == 2)
			{
				auto_dt.Background = Col_Sel.Foreground;
				auto_dt.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
			}
		}

		public UInt16 GetCurrentAudioInput()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x2E;
			return GetOSD(2, cmd);
		}
	   
		public void GetCurrentTrans_show(UInt16 value)
		{
			// Set_Trans writes the option index 0 to 4, so 0 to 5 are passed through. Trans has
			// cases only up to 4, so a value of 5 clears every selection and highlights nothing.
			if (value == 0)
			{
				Trans(0);
			}
			else if (value == 1)
			{
				Trans(1);
			}
			else if (value == 2)
			{
				Trans(2);
			}
			else if (value == 3)
			{
				Trans(3);
			}
			else if (value == 4)
			{
				Trans(4);
			}
			else if (value == 5)
			{
				Trans(5);
			}
		}

		public UInt16 GetCurrentTrans()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x2F;
			return GetOSD(2, cmd);
		}
		
		/// <summary>
		/// 0 highlights medium, 1 highlights off, and any other value, including out-of-range ones,
		/// highlights high.
		/// </summary>
		public void GetCurrentLEDIndicator_show(UInt16 value)
		{
			if (value == 0)
			{
				led_medium.Background = Col_Sel.Foreground;
				led_medium.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				led_off.Background = Col_Sel.Background;
				led_off.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				led_high.Background = Col_Sel.Background;
				led_high.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else if (value == 1)
			{
				led_off.Background = Col_Sel.Foreground;
				led_off.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				led_medium.Background = Col_Sel.Background;
				led_medium.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				led_high.Background = Col_Sel.Background;
				led_high.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
			else
			{
				led_high.Background = Col_Sel.Foreground;
				led_high.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
				led_off.Background = Col_Sel.Background;
				led_off.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
				led_medium.Background = Col_Sel.Background;
				led_medium.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)(125), (byte)125, (byte)125));
			}
		}

		public UInt16 GetCurrentLEDIndicator()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x31;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// For the two listed Monitor_Model values, a value above 2 is shifted down one place. For
		/// example, 4 becomes index 3 and 3 becomes 2, while 0 to 2 pass through. Every other model
		/// uses the raw value.
		/// </summary>
		public void GetCurrentQuickSWUp_show(UInt16 value)
		{
		    if (Monitor_Model == "GBT2800" || Monitor_Model == "GBT3204")
				{
					if(value > 2)
					{
						value--;
					}
				}

            up_priofile.SelectedIndex=value;
		}

		public UInt16 GetCurrentQuickSWUp()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x32;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This uses the same model-dependent shift as the up slot.
		/// </summary>
		public void GetCurrentQuickSWDown_show(UInt16 value)
		{
		    if (Monitor_Model == "GBT2800" || Monitor_Model == "GBT3204")
				{
					if(value > 2)
					{
						value--;
					}
				}

            down_priofile.SelectedIndex=value;
		}

		public UInt16 GetCurrentQuickSWDown()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x33;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This uses the same model-dependent shift as the up slot.
		/// </summary>
		public void GetCurrentQuickSWRight_show(UInt16 value)
		{
		   if (Monitor_Model == "GBT2800" || Monitor_Model == "GBT3204")
				{
					if(value > 2)
					{
						value--;
					}
				}
            right_priofile.SelectedIndex=value;
		}

		public UInt16 GetCurrentQuickSWRight()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x34;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This uses the same model-dependent shift as the up slot.
		/// </summary>
		public void GetCurrentQuickSWLeft_show(UInt16 value)
		{
		   if (Monitor_Model == "GBT2800" || Monitor_Model == "GBT3204")
				{
					if(value > 2)
					{
						value--;
					}
				}
            left_priofile.SelectedIndex=value;
		}

		public UInt16 GetCurrentQuickSWLeft()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x35;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// Steps 0 to 5 map to slider values 5 to 30 in steps of 5, so step 3 gives 20. Any other
		/// step leaves the slider where it was.
		/// </summary>
		public void GetCurrentOSDDisplayTime_show(UInt16 value)
		{
			switch (value)
			{
				case 0:
					display_time.Value = 5;
					break;
				case 1:
					display_time.Value = 10;
					break;
				case 2:
					display_time.Value = 15;
					break;
				case 3:
					display_time.Value = 20;
					break;
				case 4:
					display_time.Value = 25;
					break;
				case 5:
					display_time.Value = 30;
					break;
			}
		}

		public UInt16 GetCurrentOSDDisplayTime()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x30;
			return GetOSD(2, cmd);
		}

		public UInt16 GetCurrentInput()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x2D;
			return GetOSD(2, cmd);
		}

		/// <summary>
		/// This reader is the only one with a single-byte command, so GetOSD receives 1 rather than
		/// 2.
		/// </summary>
		public UInt16 GetCurrentVolume()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0x62;
			return GetOSD(1, cmd);
		}
		
		/// <summary>
		/// The format "{0:00}" pads to at least two digits: 7 shows as "F07" and 123 as "F123".
		/// </summary>
		public void GetCurrentFirmwareVer_show(UInt16 value)
		{
			string STR = string.Format("{0:00}", value);
			FirmwareVer.Content = "F" + STR;
		}

		public UInt16 GetCurrentFirmwareVer()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x38;
			return GetOSD(2, cmd);
		}

		public UInt16 GetCurrentPictureMode()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x2C;
			return GetOSD(2, cmd);
		}

		public UInt16 GetCurrentGameTimerPauseContinue()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x27;
			return GetOSD(2, cmd);
		}
		
		/// <summary>
		/// The high byte holds minutes and the low byte holds seconds; for example, 0x051E gives
		/// minute index 5 and second index 30.
		/// </summary>
		public void GetCurrentGameTimer_show(UInt16 value)
		{
			byte TEMP_Min;
			byte TEMP_Sec;
			TEMP_Sec = (byte)(value & 0xFF);
			TEMP_Min = (byte)((value & 0xFF00)>>8);
			Minute.SelectedIndex = TEMP_Min;
			// minrtn takes the high byte (the minutes).
			minrtn = TEMP_Min;
			secrtn = TEMP_Sec;
			Second.SelectedIndex = TEMP_Sec;
		}

		public UInt16 GetCurrentGameTimer()
		{
			byte[] cmd = new byte[3];
			cmd[0] = 0xE0;
			cmd[1] = 0x25;
			return GetOSD(2, cmd);
		}
		#endregion

		/// <summary>
		/// All five images are first reset to their defaults and every click flag is cleared. At
		/// most one image is then switched to its clicked look and flagged. An index outside 0 to 4
		/// leaves everything cleared.
		/// </summary>
		public void Trans(int enable_index)
		{
			trans0.Source = trans0_default_img;
			trans20.Source = trans20_default_img;
			trans40.Source = trans40_default_img;
			trans60.Source = trans60_default_img;
			trans80.Source = trans80_default_img;

			// trans100_click is cleared here along with the others, but no case in the switch sets
			// it.
			trans0_click = 0;
			trans20_click = 0;
			trans40_click = 0;
			trans60_click = 0;
			trans80_click = 0;
			trans100_click = 0;

			switch (enable_index)
			{
				case 0:
					trans0.Source = trans0_click_img;
					trans0_click = 1;
					break;
				case 1:
					trans20.Source = trans20_click_img;
					trans20_click = 1;
					break;
				case 2:
					trans40.Source = trans40_click_img;
					trans40_click = 1;
					break;
				case 3:
					trans60.Source = trans60_click_img;
					trans60_click = 1;
					break;
				case 4:
					trans80.Source = trans80_click_img;
					trans80_click = 1;
					break;
			}
		}
	}
}
