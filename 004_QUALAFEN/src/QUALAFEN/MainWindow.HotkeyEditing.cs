/*
 * Resets the monitor's picture modes and edits the global hotkey table that is kept in sync
 * between the HotKeyList rows, HotKey.xml and the registered hotkeys. Clicking the modifier labels
 * toggles brushes and "0"/"1" strings on the selected row. hot_key_add then checks the row for
 * conflicts, reloads the XML into HotKeyProfile_current, and either updates the matching record or
 * appends one before registering the key. hot_key_del unregisters the key, returns the function to
 * the left list, shifts the later rows up and rewrites the whole XML from the list. Every row
 * handler first checks that the clicked control's Tag equals HotKeyList_Select, so only the
 * selected row reacts.
 */
namespace QUALAFEN
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		/// <summary>
		/// Presses 0 to 6 each run the same sequence: PictureReset, a 300 ms sleep, SetOSD(3, cmd)
		/// with the mode byte, another 300 ms sleep, then GetResetPictureMode to read the state
		/// back. Both sleeps run on the thread that raised the click, so that thread blocks for at
		/// least 600 ms. A press above 6 only shows the Cant_reset warning. Whatever CusMsgBox
		/// returns, such a press never reaches a branch that sends a command. A negative press
		/// returns silently.
		/// </summary>
		private void ResetPage_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.Current_Press > 6)
			{
				string msg = this.Lang_Obj.Get_Lang_Resource("Cant_reset");
				string ok = this.Lang_Obj.Get_Lang_Resource("OK");
				string cancel = this.Lang_Obj.Get_Lang_Resource("Cancel");
				if (this.CusMsgBox(msg, IconType.WARNING, BtnType.BTN_OK, ok, cancel, "-1"))
				{
					return;
				}
			}
			// Byte 0 stays 224 for every press. Each branch fills only byte 1, always 44, and byte
			// 2, the mode value.
			byte[] cmd = new byte[]
			{
				224,
				0,
				0
			};
			// sRGB_select is cleared before any reset and is set back to 1 only after sRGB (press
			// 5) has been reset, so every other mode leaves it at 0.
			this.sRGB_select = 0;
			int current_Press = this.Current_Press;
			
			// The seven branches differ only in cmd[2], and press 5 also sets sRGB_select
			// afterwards.
			if (current_Press == 0)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				// The mode value sent is not the press index: presses 0 to 3 send 1 to 4, press 4
				// (Standard) sends 0, press 5 (sRGB) sends 5 and press 6 sends 6, as in PictureIndex.
				cmd[2] = 1;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				return;
			}
			
			if (current_Press == 1)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				cmd[2] = 2;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				return;
			}
			
			if (current_Press == 2)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				cmd[2] = 3;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				return;
			}
			
			if (current_Press == 3)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				cmd[2] = 4;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				return;
			}
			
			if (current_Press == 4)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				cmd[2] = 0;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				return;
			}
			
			if (current_Press == 5)
			{
				this.PictureReset();
				global::System.Threading.Thread.Sleep(300);
				cmd[1] = 44;
				cmd[2] = 5;
				this.SetOSD(3, cmd);
				global::System.Threading.Thread.Sleep(300);
				this.GetResetPictureMode();
				// The flag is raised only after the reset command and the read-back have both
				// finished.
				this.sRGB_select = 1;
				return;
			}
			
			// Any press outside 0 to 6 ends here without touching the device.
			if (current_Press != 6)
			{
				return;
			}
			this.PictureReset();
			global::System.Threading.Thread.Sleep(300);
			cmd[1] = 44;
			cmd[2] = 6;
			this.SetOSD(3, cmd);
			global::System.Threading.Thread.Sleep(300);
			this.GetResetPictureMode();
		}
		private void KB0_text_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
		}
		/// <summary>
		/// Opens the file read-only, with shared read, and decodes it with
		/// BitmapCacheOption.OnLoad. The pixels are read in full before the using block disposes
		/// the stream, so the returned frame does not keep the file open.
		/// </summary>
		private global::System.Windows.Media.Imaging.BitmapSource LoadImage(string path)
		{
			global::System.Windows.Media.Imaging.BitmapImage bitmapImage = new global::System.Windows.Media.Imaging.BitmapImage();
			using (global::System.IO.FileStream fileStream = new global::System.IO.FileStream(path, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Read))
			{
				return global::System.Windows.Media.Imaging.BitmapFrame.Create(fileStream, global::System.Windows.Media.Imaging.BitmapCreateOptions.None, global::System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
			}
		}
		/// <summary>
		/// Appends one record under the root element of the hotkey file in the current directory.
		/// It holds one text child each for title, title2, left_tag, alt, shift, ctrl, key and
		/// vk_key. Nothing is written when HotKeyList is empty. Load throws if the file is absent.
		/// hot_key_add, the caller here, runs LoadHotKeyXML_current first, and that method writes
		/// an empty body file when none exists.
		/// </summary>
		public void HotKeyAddItem2XML(string title, string title2, string left_tag, string have_alt, string have_shift, string have_ctrl, string key_val, uint vk_key)
		{
			if (this.HotKeyList.Items.Count > 0)
			{
				int last_index = this.HotKeyList.Items.Count - 1;
				global::System.Xml.XmlDataDocument xmlDataDocument = new global::System.Xml.XmlDataDocument();
				xmlDataDocument.Load(global::System.IO.Path.Combine(global::System.Environment.CurrentDirectory, "hotkey.xml"));
				global::System.Xml.XmlNode documentElement = xmlDataDocument.DocumentElement;
				// The record is named after the last row index, not after the row being saved.
				// With five rows the new record is h4, whichever row was confirmed.
				global::System.Xml.XmlElement record = xmlDataDocument.CreateElement(string.Empty, "h" + last_index.ToString(), string.Empty);
				global::System.Xml.XmlElement title_element = xmlDataDocument.CreateElement(string.Empty, "title", string.Empty);
				global::System.Xml.XmlText title_text = xmlDataDocument.CreateTextNode(title);
				title_element.AppendChild(title_text);
				record.AppendChild(title_element);
				global::System.Xml.XmlElement title2_element = xmlDataDocument.CreateElement(string.Empty, "title2", string.Empty);
				global::System.Xml.XmlText title2_text = xmlDataDocument.CreateTextNode(title2);
				title2_element.AppendChild(title2_text);
				record.AppendChild(title2_element);
				global::System.Xml.XmlElement left_tag_element = xmlDataDocument.CreateElement(string.Empty, "left_tag", string.Empty);
				global::System.Xml.XmlText left_tag_text = xmlDataDocument.CreateTextNode(left_tag);
				left_tag_element.AppendChild(left_tag_text);
				record.AppendChild(left_tag_element);
				global::System.Xml.XmlElement alt_element = xmlDataDocument.CreateElement(string.Empty, "alt", string.Empty);
				global::System.Xml.XmlText alt_text = xmlDataDocument.CreateTextNode(have_alt);
				alt_element.AppendChild(alt_text);
				record.AppendChild(alt_element);
				global::System.Xml.XmlElement shift_element = xmlDataDocument.CreateElement(string.Empty, "shift", string.Empty);
				global::System.Xml.XmlText shift_text = xmlDataDocument.CreateTextNode(have_shift);
				shift_element.AppendChild(shift_text);
				record.AppendChild(shift_element);
				global::System.Xml.XmlElement ctrl_element = xmlDataDocument.CreateElement(string.Empty, "ctrl", string.Empty);
				global::System.Xml.XmlText ctrl_text = xmlDataDocument.CreateTextNode(have_ctrl);
				ctrl_element.AppendChild(ctrl_text);
				record.AppendChild(ctrl_element);
				global::System.Xml.XmlElement key_element = xmlDataDocument.CreateElement(string.Empty, "key", string.Empty);
				global::System.Xml.XmlText key_text = xmlDataDocument.CreateTextNode(key_val);
				key_element.AppendChild(key_text);
				record.AppendChild(key_element);
				global::System.Xml.XmlElement vk_key_element = xmlDataDocument.CreateElement(string.Empty, "vk_key", string.Empty);
				// vk_key is stored as a decimal string, and DisplayHotKeyNodes_Sub_current parses
				// it back with Convert.ToUInt32.
				global::System.Xml.XmlText vk_key_text = xmlDataDocument.CreateTextNode(vk_key.ToString());
				vk_key_element.AppendChild(vk_key_text);
				record.AppendChild(vk_key_element);
				documentElement.AppendChild(record);
				// Save gets a relative name, which resolves against the same current directory the
				// load used.
				xmlDataDocument.Save("hotkey.xml");
			}
		}
		/// <summary>
		/// Builds one HotKeyNote from one record element and appends it to HotKeyProfile_current.
		/// The title starts as the element name, for example h4. Only left_tag, alt, ctrl, shift,
		/// key and vk_key children are read. Stored title and title2 elements are skipped, because
		/// both titles are rebuilt from the left_tag number. A non-numeric left_tag or vk_key makes
		/// Convert throw, which ends the whole load in LoadHotKeyXML_current.
		/// </summary>
		private void DisplayHotKeyNodes_Sub_current(global::System.Xml.XmlNode node)
		{
			MainWindow.HotKeyNote hotKeyNote = default(MainWindow.HotKeyNote);
			global::System.Xml.XmlNodeList childNodes = node.ChildNodes;
			hotKeyNote.title = node.Name;
			foreach (global::System.Xml.XmlNode xmlNode in childNodes)
			{
				string name = xmlNode.Name;
				// The nested if/else chain acts as a switch on the child element name. Names that
				// match none of the branches fall through with no effect.
				if (name != null)
				{
					if (!(name == "left_tag"))
					{
						if (!(name == "alt"))
						{
							if (!(name == "ctrl"))
							{
								if (!(name == "shift"))
								{
									if (!(name == "key"))
									{
										if (name == "vk_key")
										{
											hotKeyNote.vk_key = global::System.Convert.ToUInt32(xmlNode.InnerText);
										}
									}
									else
									{
										hotKeyNote.key = xmlNode.InnerText;
									}
								}
								else
								{
									hotKeyNote.shift = xmlNode.InnerText;
								}
							}
							else
							{
								hotKeyNote.ctrl = xmlNode.InnerText;
							}
						}
						else
						{
							hotKeyNote.alt = xmlNode.InnerText;
						}
					}
					else
					{
						hotKeyNote.left_tag = xmlNode.InnerText;
						// Titles come from fill_hotket_title and fill_hotket_title2 on the numeric
						// left tag. Renamed functions therefore follow the current lookup rather
						// than the text saved in the file.
						hotKeyNote.title = this.fill_hotket_title(global::System.Convert.ToInt32(hotKeyNote.left_tag));
						hotKeyNote.title2 = this.fill_hotket_title2(global::System.Convert.ToInt32(hotKeyNote.left_tag));
					}
				}
			}
			// The note is added even when the record had no left_tag. It then keeps the element
			// name as its title and the default title2.
			this.HotKeyProfile_current.Add(hotKeyNote);
		}
		/// <summary>
		/// Writes the root node's type, name and attributes to the console. It then turns each
		/// child of the root into a HotKeyNote. After all children are processed, it hands
		/// HotKeyProfile_current to HotKeyProfile and refreshes the list view through
		/// LoadHotKeyProfile2ListView.
		/// </summary>
		private void DisplayHotKeyNodes_current(global::System.Xml.XmlNode node)
		{
			if (node.NodeType == global::System.Xml.XmlNodeType.Text)
			{
				global::System.Console.WriteLine("Type = [" + node.NodeType.ToString() + "] Value = " + node.Value);
			}
			else
			{
				global::System.Console.WriteLine("Type = [" + node.NodeType.ToString() + "] Name = " + node.Name);
			}
			if (node.Attributes != null)
			{
				global::System.Xml.XmlAttributeCollection attributes = node.Attributes;
				foreach (global::System.Xml.XmlAttribute xmlAttribute in attributes)
				{
					global::System.Console.WriteLine("Attribute Name = " + xmlAttribute.Name + "; Attribute Value = " + xmlAttribute.Value);
				}
			}
			global::System.Xml.XmlNodeList childNodes = node.ChildNodes;
			foreach (global::System.Xml.XmlNode child in childNodes)
			{
				this.DisplayHotKeyNodes_Sub_current(child);
			}
			this.HotKeyProfile = this.HotKeyProfile_current;
			this.LoadHotKeyProfile2ListView();
		}
		/// <summary>
		/// Rebuilds HotKeyProfile_current from HotKey.xml. hot_key_add relies on this to learn
		/// which records already exist before it chooses between updating and appending.
		/// </summary>
		public void LoadHotKeyXML_current()
		{
			try
			{
				// The list is cleared before parsing. If the load fails, the list stays empty, or
				// partial up to the failing record.
				this.HotKeyProfile_current.Clear();
				global::System.Xml.XmlDocument xmlDocument = new global::System.Xml.XmlDocument();
				xmlDocument.Load(global::System.IO.Path.Combine(global::System.Environment.CurrentDirectory, "HotKey.xml"));
				global::System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
				this.DisplayHotKeyNodes_current(documentElement);
			}
			catch (global::System.Exception thrown)
			{
				// A missing file, or one that is not XML, is replaced with an empty body element,
				// so that HotKeyAddItem2XML can load it. A file that loads but holds an entry that
				// fails, such as a non-numeric value, is left as it is. HotKeyProfile_current
				// keeps any notes added before the failure.
				if (!global::System.IO.File.Exists(global::System.IO.Path.Combine(global::System.Environment.CurrentDirectory, "HotKey.xml")) || thrown is global::System.Xml.XmlException)
				{
					using (global::System.Xml.XmlWriter xmlWriter = global::System.Xml.XmlWriter.Create("HotKey.xml"))
					{
						xmlWriter.WriteStartElement("body");
						xmlWriter.WriteEndElement();
						xmlWriter.Flush();
					}
				}
			}
		}
		/// <summary>
		/// Saves the selected row when its confirm image is clicked. It rejects a row with no key
		/// text (Data_Error) and a row whose key and three modifier brushes equal those of another
		/// row (Hotkey_conflict). It then finds the first row with the same title pair and builds a
		/// modifier mask from its brushes. It reloads the XML, updates or appends the record,
		/// registers the hotkey and shows Saved. Every successful path leaves through a break after
		/// the first matching row.
		/// </summary>
		private void hot_key_add(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this.left_hotk_add_down = 1;
			int row = 0;
			int note_index = 0;
			uint modifiers = 0U;
			uint vk_key = 0U;
			string have_alt = "0";
			string have_ctrl = "0";
			string have_shift = "0";
			global::System.Windows.Controls.Image image = sender as global::System.Windows.Controls.Image;
			this.add_down_flag = 1;
			string select_index = this.HotKeyList_Select.ToString();
			MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
			// HotKeyList_Select must hold a valid row index here. hot_key_del sets it to -1, and
			// the Tag test below only passes for the selected row.
			hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
			string function_Title = hotKey_item.function_Title;
			string function_Title2 = hotKey_item.function_Title2;
			// An image in another row has a different Tag, so clicks on it do nothing.
			if (select_index == image.Tag.ToString())
			{
				if (hotKey_item.Hot_key == "")
				{
					string msg = this.Lang_Obj.Get_Lang_Resource("Data_Error");
					string ok = this.Lang_Obj.Get_Lang_Resource("OK");
					string cancel = this.Lang_Obj.Get_Lang_Resource("Cancel");
					this.CusMsgBox(msg, IconType.WARNING, BtnType.BTN_OK, ok, cancel, "-1");
				}
				else
				{
					row = 0;
					while (row < this.HotKeyList.Items.Count)
					{
						MainWindow.HotKey_item other_item = new MainWindow.HotKey_item();
						other_item = (MainWindow.HotKey_item)this.HotKeyList.Items[row];
						// Brushes are compared by reference, so two rows match only when they hold
						// the same brush objects. The modifier label handlers give every selected
						// modifier the one Col_Sel.Foreground brush. For example, two rows both
						// set to Ctrl+F1 conflict, but Ctrl+F1 and Alt+F1 do not.
						if (other_item.Hot_key == hotKey_item.Hot_key && other_item.alt_color == hotKey_item.alt_color && other_item.shift_color == hotKey_item.shift_color && other_item.control_color == hotKey_item.control_color && row != this.HotKeyList_Select)
						{
							string msg = this.Lang_Obj.Get_Lang_Resource("Hotkey_conflict");
							string ok = this.Lang_Obj.Get_Lang_Resource("OK");
							string cancel = this.Lang_Obj.Get_Lang_Resource("Cancel");
							this.CusMsgBox(msg, IconType.WARNING, BtnType.BTN_OK, ok, cancel, "-1");
							return;
						}
						row++;
					}
					row = 0;
					while (row < this.HotKeyList.Items.Count)
					{
						MainWindow.HotKey_item saved_item = new MainWindow.HotKey_item();
						saved_item = (MainWindow.HotKey_item)this.HotKeyList.Items[row];
						// The row is looked up again by its title pair. The first row with the
						// same function_Title and function_Title2 is the one saved, normally the
						// selected row itself.
						if (!(saved_item.function_Title == function_Title) || !(saved_item.function_Title2 == function_Title2))
						{
							row++;
							continue;
						}
						// A row whose alt, shift and control strings are all "0" is not saved. A
						// row with an empty key is not saved either. Both cases leave without a
						// message.
						if (saved_item.alt == "0" && saved_item.shift == "0" && saved_item.control == "0")
						{
							break;
						}
						if (saved_item.Hot_key == "")
						{
							break;
						}
						vk_key = saved_item.vk_key;
						modifiers = 0U;
						// The mask values 1 for Alt, 2 for Ctrl and 4 for Shift match the Win32
						// MOD_ALT, MOD_CONTROL and MOD_SHIFT flags. With Alt and Shift selected,
						// modifiers is 1 | 4 = 5, and have_alt and have_shift become "1".
						if (saved_item.alt_color == this.Col_Sel.Foreground)
						{
							modifiers = 1U;
							have_alt = "1";
						}
						if (saved_item.shift_color == this.Col_Sel.Foreground)
						{
							modifiers |= 4U;
							have_shift = "1";
						}
						if (saved_item.control_color == this.Col_Sel.Foreground)
						{
							modifiers |= 2U;
							have_ctrl = "1";
						}
						// This branch is reached when the modifier strings are not all "0" but no
						// brush is Col_Sel.Foreground. Confirming the warning closes the window.
						if (have_alt == "0" && have_shift == "0" && have_ctrl == "0")
						{
							string msg = this.Lang_Obj.Get_Lang_Resource("Data_Error");
							string ok = this.Lang_Obj.Get_Lang_Resource("OK");
							string cancel = this.Lang_Obj.Get_Lang_Resource("Cancel");
							if (this.CusMsgBox(msg, IconType.WARNING, BtnType.BTN_OK, ok, cancel, "-1"))
							{
								base.Close();
								break;
							}
							break;
						}
						else
						{
							// Reloading here refills HotKeyProfile_current from the file, so the
							// search below sees the records as stored, not the edited rows.
							this.create_hotkey = 0;
							this.LoadHotKeyXML_current();
							int found = 0;
							note_index = 0;
							while (note_index < this.HotKeyProfile_current.Count)
							{
								MainWindow.HotKeyNote hotKeyNote = default(MainWindow.HotKeyNote);
								hotKeyNote = this.HotKeyProfile_current[note_index];
								if (hotKeyNote.title == saved_item.function_Title && hotKeyNote.title2 == saved_item.function_Title2)
								{
									found = 1;
									break;
								}
								note_index++;
							}
							// An existing record is updated field by field through
							// RealtimeSaveHotKey, keyed by the row's Hot_key_tag, using the row's
							// "0"/"1" strings. A new record takes its modifier strings from the
							// brush test above instead.
							if (found == 1)
							{
								this.RealtimeSaveHotKey(saved_item.Hot_key_tag, "alt", saved_item.alt);
								this.RealtimeSaveHotKey(saved_item.Hot_key_tag, "shift", saved_item.shift);
								this.RealtimeSaveHotKey(saved_item.Hot_key_tag, "ctrl", saved_item.control);
								this.RealtimeSaveHotKey(saved_item.Hot_key_tag, "key", saved_item.Hot_key);
								this.RealtimeSaveHotKey(saved_item.Hot_key_tag, "vk_key", saved_item.vk_key.ToString());
							}
							else
							{
								this.HotKeyAddItem2XML(saved_item.function_Title, saved_item.function_Title2, saved_item.left_Hot_key_tag, have_alt, have_shift, have_ctrl, saved_item.Hot_key, saved_item.vk_key);
							}
							// The final argument is 3 here, while hot_key_del passes 1 with a zero
							// mask and key.
							this.Register_HotKey_add(saved_item.left_Hot_key_tag, modifiers, vk_key, 3U);
							string msg = this.Lang_Obj.Get_Lang_Resource("Saved");
							string ok = this.Lang_Obj.Get_Lang_Resource("OK");
							string cancel = this.Lang_Obj.Get_Lang_Resource("Cancel");
							// If the Saved box returns false, the right-board selection and the
							// left list are left as they are.
							if (!this.CusMsgBox(msg, IconType.WARNING, BtnType.BTN_OK, ok, cancel, "-1"))
							{
								break;
							}
							// Clearing the remembered titles drops the pre-edit copy of the row,
							// so the saved values become the baseline.
							this.before_modify_item.function_Title = null;
							this.before_modify_item.function_Title2 = null;
							this.ClearRightBoardSelect();
							this.Enable_Left_ListView();
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Rewrites the hotkey file from HotKeyList as it now stands, rather than removing a single
		/// record. The file is first truncated to an empty body element, then one record per row is
		/// appended and saved. With no rows, only the empty body is written.
		/// </summary>
		public void hot_key_del_from_xml(string remove_tag)
		{
			int remove_index = global::System.Convert.ToInt32(remove_tag);
			if (this.HotKeyList.Items.Count > 0)
			{
				// The old content is overwritten before the reload. If building the records fails,
				// the file holds only an empty body.
				using (global::System.Xml.XmlWriter xmlWriter = global::System.Xml.XmlWriter.Create("HotKey.xml"))
				{
					xmlWriter.WriteStartElement("body");
					xmlWriter.WriteEndElement();
					xmlWriter.Flush();
				}
				global::System.Xml.XmlDocument xmlDocument = new global::System.Xml.XmlDocument();
				xmlDocument.Load(global::System.IO.Path.Combine(global::System.Environment.CurrentDirectory, "HotKey.xml"));
				global::System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
				for (int i = 0; i < this.HotKeyList.Items.Count; i++)
				{
					MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
					hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[i];
					// Records are renumbered from the row order. After row 1 of five is deleted,
					// the remaining four rows are written as h0 to h3.
					global::System.Xml.XmlElement record = xmlDocument.CreateElement(string.Empty, "h" + i.ToString(), string.Empty);
					global::System.Xml.XmlElement title_element = xmlDocument.CreateElement(string.Empty, "title", string.Empty);
					global::System.Xml.XmlText title_text = xmlDocument.CreateTextNode(hotKey_item.function_Title);
					title_element.AppendChild(title_text);
					record.AppendChild(title_element);
					global::System.Xml.XmlElement title2_element = xmlDocument.CreateElement(string.Empty, "title2", string.Empty);
					global::System.Xml.XmlText title2_text = xmlDocument.CreateTextNode(hotKey_item.function_Title2);
					title2_element.AppendChild(title2_text);
					record.AppendChild(title2_element);
					global::System.Xml.XmlElement left_tag_element = xmlDocument.CreateElement(string.Empty, "left_tag", string.Empty);
					global::System.Xml.XmlText left_tag_text = xmlDocument.CreateTextNode(hotKey_item.left_Hot_key_tag);
					left_tag_element.AppendChild(left_tag_text);
					record.AppendChild(left_tag_element);
					global::System.Xml.XmlElement alt_element = xmlDocument.CreateElement(string.Empty, "alt", string.Empty);
					global::System.Xml.XmlText alt_text = xmlDocument.CreateTextNode(hotKey_item.alt);
					alt_element.AppendChild(alt_text);
					record.AppendChild(alt_element);
					global::System.Xml.XmlElement shift_element = xmlDocument.CreateElement(string.Empty, "shift", string.Empty);
					global::System.Xml.XmlText shift_text = xmlDocument.CreateTextNode(hotKey_item.shift);
					shift_element.AppendChild(shift_text);
					record.AppendChild(shift_element);
					global::System.Xml.XmlElement ctrl_element = xmlDocument.CreateElement(string.Empty, "ctrl", string.Empty);
					global::System.Xml.XmlText ctrl_text = xmlDocument.CreateTextNode(hotKey_item.control);
					ctrl_element.AppendChild(ctrl_text);
					record.AppendChild(ctrl_element);
					global::System.Xml.XmlElement key_element = xmlDocument.CreateElement(string.Empty, "key", string.Empty);
					global::System.Xml.XmlText key_text = xmlDocument.CreateTextNode(hotKey_item.Hot_key);
					key_element.AppendChild(key_text);
					record.AppendChild(key_element);
					global::System.Xml.XmlElement vk_key_element = xmlDocument.CreateElement(string.Empty, "vk_key", string.Empty);
					global::System.Xml.XmlText vk_key_text = xmlDocument.CreateTextNode(hotKey_item.vk_key.ToString());
					vk_key_element.AppendChild(vk_key_text);
					record.AppendChild(vk_key_element);
					documentElement.AppendChild(record);
				}
				xmlDocument.Save("Hotkey.xml");
			}
			else
			{
				using (global::System.Xml.XmlWriter xmlWriter2 = global::System.Xml.XmlWriter.Create("HotKey.xml"))
				{
					xmlWriter2.WriteStartElement("body");
					xmlWriter2.WriteEndElement();
					xmlWriter2.Flush();
				}
			}
		}
		/// <summary>
		/// Marks every item in the left function list as enabled again. Each item is written back
		/// into its slot, and Refresh makes the bound controls reread the flags.
		/// </summary>
		private void Enable_Left_ListView()
		{
			for (int i = 0; i < this.left_HotKeyListView.Items.Count; i++)
			{
				MainWindow.Left_HotKey_item left_HotKey_item = new MainWindow.Left_HotKey_item();
				left_HotKey_item = (MainWindow.Left_HotKey_item)this.left_HotKeyListView.Items[i];
				left_HotKey_item.left_fun_title_enable = true;
				this.left_HotKeyListView.Items[i] = left_HotKey_item;
			}
			this.left_HotKeyListView.Items.Refresh();
		}
		/// <summary>
		/// Maps a left-list index to the id passed to UnregisterHotKey. The mapping is not in
		/// order: index 7 gives 8033 and index 8 gives 8007. Index 37 gives 8029, and index 38
		/// gives 8041. Any index without a case, such as a negative value or one above 38, keeps
		/// the starting value 8000, the same id as index 0.
		/// </summary>
		private int tag_map_id(int index)
		{
			int result = 8000;
			if (index <= 23)
			{
				switch (index)
				{
				case 0:
					result = 8000;
					break;
				case 1:
					result = 8001;
					break;
				case 2:
					result = 8002;
					break;
				case 3:
					result = 8003;
					break;
				case 4:
					result = 8004;
					break;
				case 5:
					result = 8005;
					break;
				case 6:
					result = 8006;
					break;
				case 7:
					result = 8033;
					break;
				case 8:
					result = 8007;
					break;
				case 9:
					result = 8040;
					break;
				case 10:
					result = 8008;
					break;
				case 11:
					result = 8009;
					break;
				case 12:
					result = 8038;
					break;
				case 13:
					result = 8039;
					break;
				case 14:
					result = 8011;
					break;
				case 15:
					result = 8012;
					break;
				case 16:
					result = 8013;
					break;
				case 17:
					result = 8015;
					break;
				case 18:
					result = 8016;
					break;
				case 19:
					result = 8017;
					break;
				case 20:
					result = 8018;
					break;
				case 21:
					result = 8019;
					break;
				case 22:
					result = 8020;
					break;
				case 23:
					result = 8027;
					break;
				}
			}
			else if (index <= 33)
			{
				switch (index)
				{
				case 24:
					result = 8021;
					break;
				case 25:
					result = 8022;
					break;
				case 26:
					result = 8023;
					break;
				case 27:
					result = 8024;
					break;
				case 28:
					result = 8034;
					break;
				case 29:
					result = 8035;
					break;
				case 30:
					result = 8036;
					break;
				case 31:
					result = 8037;
					break;
				case 32:
					result = 8025;
					break;
				case 33:
					result = 8026;
					break;
				}
			}
			else if (index != 37)
			{
				switch (index)
				{
				case 34:
					result = 8030;
					break;
				case 35:
					result = 8031;
					break;
				case 36:
					result = 8032;
					break;
				case 38:
					result = 8041;
					break;
				}
			}
			else
			{
				result = 8029;
			}
			return result;
		}
		/// <summary>
		/// Deletes the selected row when its delete image is clicked. It unregisters the hotkey and
		/// returns the function to the left list in grey. It then rebuilds the left view from
		/// Left_HotKey_item_org, registers an empty key for the row's left tag, moves the later
		/// rows up one slot, drops the last slot and rewrites the XML. deleted_row is taken from
		/// HotKeyList_Select before the loop below resets that field to -1.
		/// </summary>
		private void hot_key_del(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this.right_hotk_del_down = 1;
			global::System.Windows.Controls.Image image = sender as global::System.Windows.Controls.Image;
			string select_index = this.HotKeyList_Select.ToString();
			int deleted_row = global::System.Convert.ToInt32(select_index);
			int org_index = 0;
			if (select_index == image.Tag.ToString())
			{
				this.Enable_Left_ListView();
				this.create_hotkey = 0;
				MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
				int tag = global::System.Convert.ToInt32(image.Tag);
				hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[tag];
				org_index = 0;
				while (org_index < this.Left_HotKey_item_org.Count)
				{
					MainWindow.Left_HotKey_item left_HotKey_item = new MainWindow.Left_HotKey_item();
					left_HotKey_item = this.Left_HotKey_item_org[org_index];
					// Every original left item with the same title pair is reset, not only the
					// first one found.
					if (left_HotKey_item.left_function_Title == hotKey_item.function_Title && left_HotKey_item.left_function_Title2 == hotKey_item.function_Title2)
					{
						int index = global::System.Convert.ToInt32(hotKey_item.left_Hot_key_tag);
						// The id is computed from the row's left tag before the next line
						// overwrites that tag with the original list index.
						MainWindow.UnregisterHotKey(this._windowHandle, this.tag_map_id(index));
						hotKey_item.left_Hot_key_tag = org_index.ToString();
						left_HotKey_item.left_function_Title_color = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Color.FromArgb(byte.MaxValue, 125, 125, 125));
						left_HotKey_item.left_border_color = null;
						left_HotKey_item.left_fun_title_enable = true;
						this.HotKeyList_Select = -1;
					}
					org_index++;
				}
				// The left view is rebuilt from the original list, so only items whose enable flag
				// is true reappear. Enable_Left_ListView above ran on the old view items.
				this.left_HotKeyListView.Items.Clear();
				for (int i = 0; i < this.Left_HotKey_item_org.Count; i++)
				{
					MainWindow.Left_HotKey_item left_HotKey_item2 = new MainWindow.Left_HotKey_item();
					left_HotKey_item2 = this.Left_HotKey_item_org[i];
					if (left_HotKey_item2.left_fun_title_enable)
					{
						this.left_HotKeyListView.Items.Add(left_HotKey_item2);
					}
				}
				this.left_HotKeyListView.Items.Refresh();
				MainWindow.HotKey_item deleted_item = new MainWindow.HotKey_item();
				deleted_item = (MainWindow.HotKey_item)this.HotKeyList.Items[deleted_row];
				uint mod_key = 0U;
				uint vk_key = 0U;
				this.Register_HotKey_add(deleted_item.left_Hot_key_tag, mod_key, vk_key, 1U);
				// Each row after the deleted one is copied into the slot above, with its
				// Hot_key_tag lowered by one. For five rows with row 1 deleted, rows 2 to 4 move
				// to slots 1 to 3 with tags 1 to 3. Slot 4 still holds the old row 4 and is
				// removed next.
				for (int j = 0; j < this.HotKeyList.Items.Count; j++)
				{
					if (j > deleted_row)
					{
						MainWindow.HotKey_item moved_item = new MainWindow.HotKey_item();
						moved_item = (MainWindow.HotKey_item)this.HotKeyList.Items[j];
						int hot_key_tag = global::System.Convert.ToInt32(moved_item.Hot_key_tag);
						hot_key_tag--;
						moved_item.Hot_key_tag = hot_key_tag.ToString();
						this.HotKeyList.Items[j - 1] = moved_item;
					}
				}
				this.HotKeyList.Items.Remove(this.HotKeyList.Items[this.HotKeyList.Items.Count - 1]);
				this.HotKeyList.Items.Refresh();
				// The XML is rewritten only after the list is compacted, so record names follow
				// the new row order.
				this.hot_key_del_from_xml(select_index);
				this.ClearRightBoardSelect();
			}
		}
		/// <summary>
		/// Toggles Alt for the selected row. A label is treated as on when its Background is the
		/// very Col_Sel.Foreground brush. Turning it on stores that brush with white text and sets
		/// alt to "1". Turning it off stores Col_Sel.Background with grey text and sets alt to "0".
		/// Either way, the confirm image becomes enabled and shows confirm.png.
		/// </summary>
		private void alt_MouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this.left_alt_down = 1;
			global::System.Windows.Controls.Label label = sender as global::System.Windows.Controls.Label;
			string select_index = this.HotKeyList_Select.ToString();
			if (select_index == label.Tag.ToString())
			{
				if (label.Background != this.Col_Sel.Foreground)
				{
					MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
					hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					// The same brush instance goes to the label and to the row. hot_key_add
					// depends on this when it compares brushes by reference.
					hotKey_item.alt_color = label.Background = this.Col_Sel.Foreground;
					hotKey_item.alt_color_fore = label.Foreground = global::System.Windows.Media.Brushes.White;
					hotKey_item.alt = "1";
					if (!hotKey_item.hot_key_add_enable)
					{
						hotKey_item.hot_key_add_enable = true;
					}
					if (hotKey_item.hot_key_add_enable)
					{
						// The pack URI loads confirm.png from the application's resources. Writing
						// the row back and calling Refresh updates the list view.
						hotKey_item.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
					this.HotKeyList.Items.Refresh();
				}
				else
				{
					MainWindow.HotKey_item hotKey_item2 = new MainWindow.HotKey_item();
					hotKey_item2 = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					hotKey_item2.alt_color = label.Background = this.Col_Sel.Background;
					hotKey_item2.alt_color_fore = label.Foreground = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Color.FromArgb(byte.MaxValue, 125, 125, 125));
					hotKey_item2.alt = "0";
					if (!hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.hot_key_add_enable = true;
					}
					if (hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
					this.HotKeyList.Items.Refresh();
				}
			}
		}
		/// <summary>
		/// Same toggle as alt_MouseLeftButtonDown, using the shift fields. hot_key_add turns a
		/// selected Shift into mask bit 4.
		/// </summary>
		private void shift_MouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this.left_shift_down = 1;
			global::System.Windows.Controls.Label label = sender as global::System.Windows.Controls.Label;
			string select_index = this.HotKeyList_Select.ToString();
			if (select_index == label.Tag.ToString())
			{
				if (label.Background != this.Col_Sel.Foreground)
				{
					MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
					hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					hotKey_item.shift_color = label.Background = this.Col_Sel.Foreground;
					hotKey_item.shift_color_fore = label.Foreground = global::System.Windows.Media.Brushes.White;
					hotKey_item.shift = "1";
					if (!hotKey_item.hot_key_add_enable)
					{
						hotKey_item.hot_key_add_enable = true;
					}
					if (hotKey_item.hot_key_add_enable)
					{
						hotKey_item.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
					this.HotKeyList.Items.Refresh();
				}
				else
				{
					MainWindow.HotKey_item hotKey_item2 = new MainWindow.HotKey_item();
					hotKey_item2 = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					hotKey_item2.shift_color = label.Background = this.Col_Sel.Background;
					hotKey_item2.shift_color_fore = label.Foreground = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Color.FromArgb(byte.MaxValue, 125, 125, 125));
					hotKey_item2.shift = "0";
					if (!hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.hot_key_add_enable = true;
					}
					if (hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
					this.HotKeyList.Items.Refresh();
				}
			}
		}
		/// <summary>
		/// Same toggle as alt_MouseLeftButtonDown, using the control fields. hot_key_add turns a
		/// selected Ctrl into mask bit 2.
		/// </summary>
		private void ctrl_MouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this.left_ctrl_down = 1;
			global::System.Windows.Controls.Label label = sender as global::System.Windows.Controls.Label;
			string select_index = this.HotKeyList_Select.ToString();
			if (select_index == label.Tag.ToString())
			{
				if (label.Background != this.Col_Sel.Foreground)
				{
					MainWindow.HotKey_item hotKey_item = new MainWindow.HotKey_item();
					hotKey_item = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					hotKey_item.control_color = label.Background = this.Col_Sel.Foreground;
					hotKey_item.control_color_fore = label.Foreground = global::System.Windows.Media.Brushes.White;
					hotKey_item.control = "1";
					if (!hotKey_item.hot_key_add_enable)
					{
						hotKey_item.hot_key_add_enable = true;
					}
					if (hotKey_item.hot_key_add_enable)
					{
						hotKey_item.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item;
					this.HotKeyList.Items.Refresh();
				}
				else
				{
					MainWindow.HotKey_item hotKey_item2 = new MainWindow.HotKey_item();
					hotKey_item2 = (MainWindow.HotKey_item)this.HotKeyList.Items[this.HotKeyList_Select];
					hotKey_item2.control_color = label.Background = this.Col_Sel.Background;
					hotKey_item2.control_color_fore = label.Foreground = new global::System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Color.FromArgb(byte.MaxValue, 125, 125, 125));
					hotKey_item2.control = "0";
					if (!hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.hot_key_add_enable = true;
					}
					if (hotKey_item2.hot_key_add_enable)
					{
						hotKey_item2.modify_ok = new global::System.Windows.Media.Imaging.BitmapImage(new global::System.Uri("pack://application:,,,/Images/confirm.png"));
						this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
						this.HotKeyList.Items.Refresh();
					}
					this.HotKeyList.Items[this.HotKeyList_Select] = hotKey_item2;
					this.HotKeyList.Items.Refresh();
				}
			}
		}
		/// <summary>
		/// Shows a hand cursor only over the modifier labels of the selected row. Nothing here
		/// restores the cursor when the pointer leaves.
		/// </summary>
		private void alt_ctrl_shift_MouseEnter(object sender, global::System.Windows.Input.MouseEventArgs e)
		{
			global::System.Windows.Controls.Label label = sender as global::System.Windows.Controls.Label;
			string select_index = this.HotKeyList_Select.ToString();
			if (select_index == label.Tag.ToString())
			{
				this.Cursor = global::System.Windows.Input.Cursors.Hand;
			}
		}
	}
}
