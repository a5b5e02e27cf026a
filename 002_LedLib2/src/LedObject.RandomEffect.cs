/*
 * Runs background LED effects and speed changes for the partial LedObject class. RandomTask loops
 * while bRandom is set. Each round it asks MyRandom for a division outside a board-specific skip
 * list and, in most branches, different from the one just used. It lights that division with a
 * random color on whichever controller path is active (bUseIT7236, bUseIT8295 or bUseIT8297), and
 * divisions past the on-board range go to RandomExtLedDev3. ArrayFlashTask and
 * ArrayPatternCycleTask are loops that check the cancellation sources cts_AryFlash and
 * cts_AryPatnCycle. SetLedSpeed and Set_IT8295_LedSpeed push a speed to the on-board controllers,
 * the peripherals object and, when bSyncRAM is set, the RAM LED object, while GetWillSetMode
 * copies per-area pattern choices into per-MCU mode fields and the device-change handlers call
 * AssignExtLedDev.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Xml;
using Norrano.ULightingEffects.Devices;
using LedLib2.IT8295;
using LedLib2.IT8297;
using LedLib2.LED_V4;
using LedLib2.TalmeLin;
using LedLib2.GBPeripheralsLedAPI;
using LedLib2.ZalleRaLedDevice;
using LedLib2.GarleLixLedDevice;
using LedLib2.BrinoNo;
using LedUsbDongle;

namespace LedLib2
{
    public partial class LedObject
    {
        #region --- 實作隨機族群 ---
        /// <summary>
        /// 指定隨機生成的燈號排除該 Divisions，如果不要排除指定-1
        /// </summary>
        private int MyRandom(Random rdm, int iNoExpect, int iMaxNum)
        {
            // Builds a list of division numbers to avoid, then draws from 0 up to iMaxNum
            // (exclusive) until the draw passes SkipNum against that list. The list comes from
            // bUseIT7236 first; otherwise from MB_Id, then LedFuncType, and on some boards also a
            // chip flag or uChipId; and last from AOR_Monitor_StartIdx. RandomTask passes its
            // previous pick as iNoExpect, so in the branches that add it one division isn't lit
            // twice in a row.
            int retVal = 0;
            List<int> lstSkipDivs = new List<int>();

            // With bUseIT7236 set the whole board switch below is bypassed, so only iNoExpect and
            // the AOR_Monitor_StartIdx entry can end up excluded.
            if (bUseIT7236)
            {
                //===== If use IT7236 =====
                if (iNoExpect != -1)
                {
                    lstSkipDivs.Add(iNoExpect);
                }
            }
            else
            {
                //===== Model system =====

                switch (MB_Id)
                {
                    // In each board case the fixed numbers are the divisions removed from the draw
                    // for that LedFuncType; a LedFuncType with no case of its own falls to that
                    // board's default, and most defaults exclude only iNoExpect.
                    case MBIdentify.I_X299:
                        switch (LedFuncType)
                        {
                            case 1:
                                {
                                    //=== ZalleRa ===
                                    if (bX299_Ues_IT8297)
                                    {
                                        // bX299_Ues_IT8297 picks between two fixed sets for
                                        // LedFuncType 1: this branch skips 1, 6 and 7 and breaks
                                        // before the second set (1, 5, 6) is added, so the two
                                        // sets never mix.
                                        lstSkipDivs.Add(1);
                                        lstSkipDivs.Add(6);
                                        lstSkipDivs.Add(7);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }

                                    //=== Old board ===
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 2:
                                {
                                    //=== Neon ===
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 4:
                                {
                                    //=== CorsairLink ===
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 5:
                                {
                                    lstSkipDivs.Add(1);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            default:
                                {
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                        }
                        break;
                    // Cases 5 and 11 share one set (0, 1, 2, 5, 6); case 4 is case 6's set plus
                    // division 8.
                    case MBIdentify.I_B360:
                        switch (LedFuncType)
                        {
                            case 4:
                                {
                                    //B360 Seltevia (用Cpu解)
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(8);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 5:
                            case 11:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 6:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            default:
                                {
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                        }
                        break;
                    case MBIdentify.I_B365:
                        // Here the set depends on bB365_Use_IT8297 first and LedFuncType second:
                        // with the flag set only LedFuncType 1 gets fixed exclusions, and without
                        // it only LedFuncType 5 does.
                        if (bB365_Use_IT8297)
                        {
                            if (LedFuncType == 1)
                            {
                                //SELTEVIA
                                lstSkipDivs.Add(0);
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(2);
                                lstSkipDivs.Add(3);
                                lstSkipDivs.Add(7);

                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                            }
                            else
                            {
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                            }
                        }
                        else
                        {
                            if (LedFuncType == 5)
                            {
                                lstSkipDivs.Add(0);
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(2);
                                lstSkipDivs.Add(5);
                                lstSkipDivs.Add(6);

                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                            }
                            else
                            {
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                            }
                        }
                        break;
                    case MBIdentify.I_Z370:
                        switch (LedFuncType)
                        {
                            case 4: //Z370商用版，和H370一樣
                                {
                                    //原B360 Seltevia (用Cpu解)
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 5:
                            case 6:
                                {
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 7:
                                {
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 8:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(8);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            // Seven fixed entries leave only divisions 2 and 3 open below 9. With
                            // iMaxNum 9 and a previous pick of 2, the only value that can come out
                            // is 3.
                            case 9:
                                {
                                    //Z370, 靜.閃.差分, Demo 檔原本是顏色配置表中均為 grey，並不會點亮任何燈，故規劃可以顯示的 div
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(4);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(7);
                                    lstSkipDivs.Add(8);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 10:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            default:
                                {
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                        }
                        break;
                    // Case 5 skips 0, 5 and 6 but leaves 1 open, unlike case 4, which also skips
                    // 1.
                    case MBIdentify.I_H370:
                        switch (LedFuncType)
                        {
                            case 4:
                                {
                                    //原B360 Seltevia (用Cpu解)
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 5:
                                {
                                    //H370, 2LED devs 商用版
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(5);
                                    lstSkipDivs.Add(6);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            default:
                                {
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                        }
                        break;
                    case MBIdentify.A_X399:
                        switch (LedFuncType)
                        {
                            case 1:
                                //Kinpui
                                lstSkipDivs.Add(0);
                                lstSkipDivs.Add(5);
                                lstSkipDivs.Add(6);

                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            case 2:
                                //Master
                                lstSkipDivs.Add(0);
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(3);
                                lstSkipDivs.Add(5);
                                lstSkipDivs.Add(6);

                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            case 3:
                                //X399 Arous，有CPU風扇燈控時，IT8297的所有LED Div其實已在CPU風扇燈範圍
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(5);
                                lstSkipDivs.Add(6);
                                lstSkipDivs.Add(7);

                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            default:
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                        }
                        break;
                    // LedFuncType 7, 8 and 9 share the set 6 and 7; case 11 adds no fixed entries,
                    // so every division except iNoExpect stays open.
                    case MBIdentify.I_Z390:
                        switch (LedFuncType)
                        {
                            case 7:
                            case 8:
                            case 9:
                                {
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 10:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            //------------------------------------------
                            //LED Divisions(正面)
                            //LED Divisions(反面)
                            //CPU-3PIN、SYS FAN-4PIN
                            //CPU OPT、CPU SLEEVE
                            //D-LED 7 divs LED(文字)
                            case 11:
                                {
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 12:
                                {
                                    //CPU OPT、CPU SLEEVE

                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);

                                    //D-LED 7 divs LED(文字)

                                    lstSkipDivs.Add(3);
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }

                                    break;
                                }
                            default:
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                        }
                        break;
                    // Only LedFuncType 1 builds a list here; for any other value the default adds
                    // nothing, not even iNoExpect, so the same division can be drawn on
                    // consecutive rounds.
                    case MBIdentify.I_C621:
                        {
                            switch (LedFuncType)
                            {
                                case 1:
                                    {
                                        //CPU OPT、CPU SLEEVE
                                        lstSkipDivs.Add(0);
                                        lstSkipDivs.Add(1);

                                        //D-LED 7 divs LED(文字)
                                        lstSkipDivs.Add(3);
                                        lstSkipDivs.Add(6);
                                        lstSkipDivs.Add(7);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
                            break;
                        }
                    // uChipId selects the LedFuncType table: values 2 and 3 each have their own
                    // LedFuncType 1 set, and any other uChipId uses the cases 7 to 10 further
                    // down.
                    case MBIdentify.A_B450:
                        //AMD
                        if (uChipId == 2)
                        {
                            switch (LedFuncType)
                            {
                                case 1: //IO
                                    {
                                        lstSkipDivs.Add(0);
                                        lstSkipDivs.Add(2);
                                        lstSkipDivs.Add(3);
                                        lstSkipDivs.Add(6);
                                        lstSkipDivs.Add(7);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                default:
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                            }
                        }
                        else if (uChipId == 3)
                        {
                            switch (LedFuncType)
                            {
                                case 1: //IO
                                    {
                                        lstSkipDivs.Add(2);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                default:
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            switch (LedFuncType)
                            {
                                case 7:
                                case 8:
                                    {
                                        lstSkipDivs.Add(1);
                                        lstSkipDivs.Add(5);
                                        lstSkipDivs.Add(6);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                case 9:
                                    {
                                        lstSkipDivs.Add(2);
                                        lstSkipDivs.Add(3);
                                        lstSkipDivs.Add(4);
                                        lstSkipDivs.Add(5);
                                        lstSkipDivs.Add(6);
                                        lstSkipDivs.Add(8);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                case 10:
                                    {
                                        lstSkipDivs.Add(1);
                                        lstSkipDivs.Add(2);
                                        lstSkipDivs.Add(5);
                                        lstSkipDivs.Add(6);

                                        if (iNoExpect != -1)
                                        {
                                            lstSkipDivs.Add(iNoExpect);
                                        }
                                        break;
                                    }
                                default:
                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                            }
                        }
                        break;
                    // As on C621, the default here adds nothing, so iNoExpect is excluded only for
                    // LedFuncType 1 through 6.
                    case MBIdentify.A_X570:
                        switch (LedFuncType)
                        {
                            case 1: //Bristles
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(3);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 2: //Pegasus
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 3:  //Aqua, Vision, Xtreme
                            case 4:
                                {
                                    lstSkipDivs.Add(2);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 5:
                                {
                                    lstSkipDivs.Add(6);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            case 6:
                                {
                                    lstSkipDivs.Add(0);
                                    lstSkipDivs.Add(1);
                                    lstSkipDivs.Add(7);

                                    if (iNoExpect != -1)
                                    {
                                        lstSkipDivs.Add(iNoExpect);
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    // LedFuncType 1 excludes only iNoExpect, 2 and 4 share the set 1 and 7, 3 adds
                    // 2 and 3 to that set, and the default adds nothing, not even iNoExpect.
                    case MBIdentify.I_X299G:
                        switch (LedFuncType)
                        {
                            case 1:
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            case 2:
                            case 4:
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(7);
                                
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            case 3:
                                lstSkipDivs.Add(1);
                                lstSkipDivs.Add(2);
                                lstSkipDivs.Add(3);
                                lstSkipDivs.Add(7);
                                
                                if (iNoExpect != -1)
                                {
                                    lstSkipDivs.Add(iNoExpect);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    // H310, AX470 and any MB_Id without its own case exclude only iNoExpect.
                    case MBIdentify.I_H310:
                    case MBIdentify.A_AX470:
                    default:
                        if (iNoExpect != -1)
                        {
                            lstSkipDivs.Add(iNoExpect);
                        }
                        break;
                }
            }

            // Applied after every branch, the bUseIT7236 one included: whenever
            // AOR_Monitor_StartIdx isn't -1 the division one past it is excluded, so a value of 3
            // removes division 4 from the draw.
            if (AOR_Monitor_StartIdx != -1)
            {
                lstSkipDivs.Add(AOR_Monitor_StartIdx + 1);
            }

            do
            {
                // Random.Next treats iMaxNum as exclusive, so 8 gives 0 through 7, and a negative
                // iMaxNum makes it throw ArgumentOutOfRangeException. The loop redraws as long as
                // SkipNum returns true; if it returns true for every value in the range, the loop
                // doesn't end.
                retVal = rdm.Next(0, iMaxNum);

            } while (SkipNum(retVal, lstSkipDivs));

            return retVal;
        }

        /// <summary>
        /// 隨機族群
        /// </summary>
        private void RandomTask()
        {
            // -1 means no previous division, so the first MyRandom call adds no iNoExpect entry;
            // after each round this holds the division just lit.
            int iLastDiv = -1;
            // One Random instance serves the whole loop and is passed into MyRandom, so division
            // picks and color channels come from the same sequence.
            Random rdm = new Random();

            LogFile.wrLog("RandomTask() start.", false);

            // The running flag is raised before AssignExtLedDev runs and the loop starts.
            bRandomTaskRunning = true;
            AssignExtLedDev();

            // Each round picks a division, picks a color, lights it on the active controller path
            // and remembers it. The loop ends when bRandom is cleared, or through cts_Random,
            // whose ThrowIfCancellationRequested throws OperationCanceledException out of the
            // method.
            while (bRandom)
            {
                //---第1步---
                cts_Random.Token.ThrowIfCancellationRequested();

                // divis_for_random is the exclusive upper bound of the draw. Divisions are paired
                // per MCU: iMcu = iDiv / 2 and iDiv % 2 is the division inside it, so iDiv 5 means
                // lstMcu[2], division 1.
                int iDiv = MyRandom(rdm, iLastDiv, divis_for_random);
                int iMcu = iDiv / 2;
                // Next(0, 256) yields 0 to 255 for each of red, green and blue; FromArgb with
                // three arguments sets alpha to 255.
                Color chg_color = Color.FromArgb(rdm.Next(0, 256), rdm.Next(0, 256), rdm.Next(0, 256));


                //---第2步---                
                if (bUseIT7236)
                {
                    // A pick past the last MCU pair, for example iDiv 6 with three MCUs (divisions
                    // 0 to 5), goes to the external LED devices through RandomExtLedDev3 instead
                    // of an MCU.
                    if (iMcu >= lstMcu.Count)
                    {
                        RandomExtLedDev3(iDiv, chg_color);
                    }
                    else
                    {
                        MCU cur_mcu = lstMcu[iMcu];

                        cur_mcu.FillDivsColorTable(
                             iDiv % 2,                                  //-> RD0=0 | RD1=1
                             chg_color,                                 //-> rgb_color
                             0,                                         //Uses Color_Idx = 0 in ColorTable
                             false                                      //Get LedColor from ColorTable                                           
                        );
                        // The division stays lit for about 200 ms before Division_DarkOff turns it
                        // off again, so on this path one on-board division shows at a time.
                        Thread.Sleep(200);

                        cur_mcu.Division_DarkOff(
                            iDiv % 2
                        );
                        // The log records the combined division number, not the MCU index or the
                        // 0/1 division inside it.
                        LogFile.wrLog(string.Format("{0} set dark_off", iDiv), false);
                    }                    
                }
                else if (bUseIT8295)
                {
                    // Picks at or above it8295_max_divs count as external: mcu8295 gets
                    // TurnOffLed(-1) first, then RandomExtLedDev3 lights the external device.
                    if (iDiv >= it8295_max_divs)
                    {
                        mcu8295.TurnOffLed(-1);

                        RandomExtLedDev3(iDiv, chg_color);
                    }
                    else
                    {
                        // Run_Random receives the combined division number directly, with no split
                        // into MCU and division as on the IT7236 path.
                        mcu8295.Run_Random(iDiv, chg_color);
                    }

                    // This 50 ms sleep follows both branches and sets the pace of the IT8295 path.
                    Thread.Sleep(50);
                }
                else if (bUseIT8297)
                {
                    // Unlike the IT8295 path, TurnOffLed(-1) runs on both branches here, and this
                    // path has no sleep after lighting.
                    if (iDiv >= it8297_max_divs)
                    {
                        mcu8297.TurnOffLed(-1);

                        RandomExtLedDev3(iDiv, chg_color);
                    }
                    else
                    {
                        mcu8297.TurnOffLed(-1);
                        // The on-board branch waits 100 ms after turning the LEDs off before
                        // Run_Random lights the new pick.
                        Thread.Sleep(100);

                        mcu8297.Run_Random(iDiv, chg_color);
                    }
                }


                //---第3步---
                iLastDiv = iDiv;
            }
            // Reached only when bRandom turns false; a cancellation exception leaves the method
            // before these lines run.
            bRandomTaskRunning = false;
            LogFile.wrLog("%%%% RandomTask() Stoped %%%%", false);
        }
        #endregion





        #region --- 實作ArrayFlashTask族群 -> testspeed-> array pattern flash兩顆可調---
        /// <summary>
        /// TestSpeed 選項 > Run ArrayFlash，啟動TASK
        /// </summary>
        private void StartArrayFlashTask()
        {
            // A new CancellationTokenSource is made on each start. The local copy lets the
            // continuation dispose exactly the source created here, even if cts_AryFlash is
            // replaced by a later start before this task ends.
            cts_AryFlash = new CancellationTokenSource();
            CancellationTokenSource ctsFlash = cts_AryFlash;
            // Passing the token to StartNew means a cancel before the task starts skips
            // ArrayFlashTask, and an OperationCanceledException thrown with this token ends the
            // task as Canceled rather than Faulted.
            Task.Factory.StartNew(() =>
            {
                ArrayFlashTask();

            }, cts_AryFlash.Token).ContinueWith((task) =>
            {   //Case: 1 or 2
                // ContinueWith with no options runs however the task ended (completed, canceled or
                // faulted), so bArrayFlashTaskRunning is cleared and the three states are logged
                // in every case.
                try
                {
                    this.bArrayFlashTaskRunning = false;

                    string msg = "$$$$$$$ ArrayFlash Task mission completed，State：IsCanceled={0}, IsCompleted={1}, IsFaulted={2} $$$$$$$";
                    msg = string.Format(msg, task.IsCanceled, task.IsCompleted, task.IsFaulted);
                    LogFile.wrLog(msg);
                }
                catch (AggregateException ex)
                {
                    LogFile.wrLog("[ex506]: " + ex.Message);
                }
                finally
                {
                    // Disposal sits in finally so the source is released even if the code above
                    // throws.
                    ctsFlash.Dispose();
                }
            });
        }

        /// <summary>
        /// TestSpeed 選項 > Run ArrayFlash，被TASK啟動
        /// </summary>
        private void ArrayFlashTask()
        {
            // The flag is also the loop condition: clearing bArrayFlashTaskRunning stops the loop
            // at its next check, and the continuation in StartArrayFlashTask clears it once the
            // task ends.
            bArrayFlashTaskRunning = true;
            LogFile.wrLog("%%%%%% ArrayFlashTask() Start %%%%%%", false);

            // One pass is an on phase then an off phase: sleep iArrayFlashOnTime ms, BeatCtrl(0),
            // sleep iArrayFlashOffTime ms, BeatCtrl(1). With 300 and 200 a pass takes about 500 ms
            // plus the BeatCtrl calls.
            while (bArrayFlashTaskRunning)
            {
                //---第1步---
                cts_AryFlash.Token.ThrowIfCancellationRequested();

                //---第2步---
                Thread.Sleep(iArrayFlashOnTime);
                // Cancellation is checked only before each sleep, so a cancel requested during a
                // sleep still lets that phase's BeatCtrl call run before the next check throws.
                BeatCtrl(0);

                //---第3步---
                cts_AryFlash.Token.ThrowIfCancellationRequested();

                //---第4步---
                Thread.Sleep(iArrayFlashOffTime);
                BeatCtrl(1);
            }
        }
        #endregion





        #region --- 實作ArrayPatternCycleTask族群，某隨機時間去做Array 6種圖騰的迴圈 ---
        /// <summary>
        /// Runs until cts_AryPatnCycle is canceled, switching the mcu8295 LED array to the next of
        /// six patterns every iArrayPatnCycleTime ms with AryFgColor and AryBgColor, and raising
        /// bSkipBeatCtrl around each switch.
        /// </summary>
        private void ArrayPatternCycleTask()
        {
            LogFile.wrLog("%%%%%% ArrayPatternCycleTask() Start %%%%%%", false);

            // The index starts at 1 but is advanced before the first SetLedArray call, so the
            // first pattern sent is 2, then 3 to 6, then 1, and around again.
            this.iArrayPatnIndex = 1;
            this.bArrayPatnCycleTaskRunning = true;

            // The loop has no exit condition; the only way out is the OperationCanceledException
            // from ThrowIfCancellationRequested.
            while (true)
            {
                //---第1步---
                cts_AryPatnCycle.Token.ThrowIfCancellationRequested();

                //---第2步---
                Thread.Sleep(this.iArrayPatnCycleTime);
                // bSkipBeatCtrl is set, 50 ms pass before the pattern is sent, and it is cleared
                // only after the 100 ms wait that follows SetLedArray.
                bSkipBeatCtrl = true;
                Thread.Sleep(50);

                //---第3步---
                if (cts_AryPatnCycle.Token.IsCancellationRequested)
                {
                    // On cancel the flag is set again just before throwing, so bSkipBeatCtrl is
                    // left true when the task ends by cancellation.
                    bSkipBeatCtrl = true;
                    cts_AryPatnCycle.Token.ThrowIfCancellationRequested();
                }


                //---第4步---
                if (iArrayPatnIndex < 6)
                {
                    this.iArrayPatnIndex += 1;
                }
                else
                {
                    this.iArrayPatnIndex = 1;
                }

                // The index goes through byte into the IT8295 ArrayPattern enum, so the values 1
                // to 6 must match members of that enum.
                mcu8295.SetLedArray((LedLib2.IT8295.ArrayPattern)((byte)this.iArrayPatnIndex), AryFgColor, AryBgColor);
                Thread.Sleep(100);

                bSkipBeatCtrl = false;
            }
        }
        #endregion





        #region --- EasyTune中的燈號模式 ---
        //===============================================================================
        //====== EasyTune中的燈號模式：自動模式、關閉燈光、呼吸燈、閃爍燈、固定色 ======
        //===============================================================================

        private bool LedColorChanged()
        {
            // Returns true only when EasyState.DivMode is AutoMode or RandomMode; every other mode
            // gives false.
            if (EasyState.DivMode == LedMode.AutoMode ||
                EasyState.DivMode == LedMode.RandomMode)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Copies each area's pattern choice into the matching MCU's wsD0 or wsD1 field and its
        /// scene flag. Area_index splits like the random divisions: Area_index 7 means lstMcu[3],
        /// division 1. Areas whose MCU index is past the end of lstMcu are skipped without error.
        /// </summary>
        private void GetWillSetMode(List<Area_class> lstAreaClass)
        {
            foreach (Area_class item in lstAreaClass)
            {
                int iMcu = item.Area_index / 2;
                int iDiv = item.Area_index % 2;

                if (iMcu < lstMcu.Count)
                {
                    MCU cur_mcu = lstMcu[iMcu];

                    // Plain patterns set the mode and clear the scene flag, with MixColor mapped
                    // to AutoMode. A PatternType with no case here changes nothing but still
                    // reaches the write-back below.
                    switch ((PatternType)item.Pattern_info.Type)
                    {
                        case PatternType.Off:
                            if (iDiv == 0) { cur_mcu.wsD0 = LedMode.DarkOff; cur_mcu.m_Scene_D0 = false; }
                            else { cur_mcu.wsD1 = LedMode.DarkOff; cur_mcu.m_Scene_D1 = false; }

                            break;
                        case PatternType.Still:
                            if (iDiv == 0) { cur_mcu.wsD0 = LedMode.StillMode; cur_mcu.m_Scene_D0 = false; }
                            else { cur_mcu.wsD1 = LedMode.StillMode; cur_mcu.m_Scene_D1 = false; }
                            break;
                        case PatternType.Breath:
                            if (iDiv == 0) { cur_mcu.wsD0 = LedMode.BreathMode; cur_mcu.m_Scene_D0 = false; }
                            else { cur_mcu.wsD1 = LedMode.BreathMode; cur_mcu.m_Scene_D1 = false; }
                            break;
                        case PatternType.Flash:
                            if (iDiv == 0) { cur_mcu.wsD0 = LedMode.FlashMode; cur_mcu.m_Scene_D0 = false; }
                            else { cur_mcu.wsD1 = LedMode.FlashMode; cur_mcu.m_Scene_D1 = false; }
                            break;
                        case PatternType.MixColor:
                            if (iDiv == 0) { cur_mcu.wsD0 = LedMode.AutoMode; cur_mcu.m_Scene_D0 = false; }
                            else { cur_mcu.wsD1 = LedMode.AutoMode; cur_mcu.m_Scene_D1 = false; }
                            break;

                        case PatternType.Scenes:
                            // A Scenes area with an empty But_Args list is skipped with continue,
                            // which moves to the next area and leaves its list slot unwritten.
                            if (item.Pattern_info.But_Args.Count < 1) continue;

                            // The scene flag is set before the scene type is read, and only the
                            // first But_Args entry decides the mode.
                            if (iDiv == 0) { cur_mcu.m_Scene_D0 = true; }
                            else { cur_mcu.m_Scene_D1 = true; }

                            switch ((SceneType)item.Pattern_info.But_Args[0].Scenes_type)
                            {
                                case SceneType.Off:
                                    if (iDiv == 0) { cur_mcu.wsD0 = LedMode.DarkOff; }
                                    else { cur_mcu.wsD1 = LedMode.DarkOff; }
                                    break;
                                case SceneType.Still:
                                    if (iDiv == 0) { cur_mcu.wsD0 = LedMode.StillMode; }
                                    else { cur_mcu.wsD1 = LedMode.StillMode; }
                                    break;
                                case SceneType.Breath:
                                    if (iDiv == 0) { cur_mcu.wsD0 = LedMode.BreathMode; }
                                    else { cur_mcu.wsD1 = LedMode.BreathMode; }
                                    break;
                                case SceneType.Flash:
                                    if (iDiv == 0) { cur_mcu.wsD0 = LedMode.FlashMode; }
                                    else { cur_mcu.wsD1 = LedMode.FlashMode; }
                                    break;
                                default:
                                    // Inside a switch, continue applies to the enclosing foreach,
                                    // so an unrecognised scene type skips the write-back for this
                                    // area.
                                    continue;
                            }
                            break;
                    }

                    // Stores cur_mcu back into its slot after the mode fields were set above.
                    lstMcu[iMcu] = cur_mcu;
                }
            }
        }
        /// <summary>
        /// Splits a signed dominant-color value into a side code and a magnitude: 0 gives (0, 0),
        /// 250 gives (1, 250), -250 gives (2, 250). Math.Abs throws OverflowException for
        /// int.MinValue, so that input fails in the last branch.
        /// </summary>
        private ColorData GetColorData(int _dc)
        {
            //_dc is ArgResult.Dominant_color

            if (_dc == 0)
            {   //0
                return new ColorData(0, 0);
            }
            else if (_dc > 0)
            {   //REB1_SIDE
                return new ColorData(1, (uint)Math.Abs(_dc));
            }
            else
            {   //REB2_SIDE
                return new ColorData(2, (uint)Math.Abs(_dc));
            }
        }

        /// <summary>
        /// Acts only when NumOfMcu is exactly 5, calling RestoreWLedState on the fifth MCU,
        /// lstMcu[4]; with any other count nothing happens.
        /// </summary>
        private void ChkWLedState()
        {
            if (NumOfMcu == 5)
            {
                lstMcu[4].RestoreWLedState();
            }
        }
        #endregion





        #region --- LED 頻閃速度 -----

        /// <summary>
        /// LED速度及換模式 for 
        /// 1. H310/B360/H370
        /// 2. Old X99, X299 Sample, X299 Yahoo,
        /// 3. ADOR
        /// 4. AMD
        /// </summary>
        private UInt32 SetLedSpeed(LED_SPEED sp)
        {
            // Returns 0 on success. It returns ERROR_INVALID_OPERATION when bUseIT7236 is false,
            // when LedFuncType is below 5, or when sp is Unknown. Only the bUseIT7236 path does
            // any work.
            UInt32 retVal = 0;
            int idx = 0;

            if (bUseIT7236)
            {
                if (LedFuncType < 5) return ERROR_INVALID_OPERATION;
                if (sp == LED_SPEED.Unknown) return ERROR_INVALID_OPERATION;
                if (SyncTimer.Enabled)
                {
                    SyncTimer.Stop();
                }

                //===== TurnOff all LEDs =====
                TurnOffAll();
                // After TurnOffAll the method waits a full second before writing any speed values.
                Thread.Sleep(1000);

                //===== Set Speed =====
                switch (sp)
                {
                    // An sp value other than Fast, Normal and Slow skips all speed writes, but the
                    // pattern change, reload and restart below still run.
                    case LED_SPEED.Fast:
                        {
                            // The LSpeed value stored through SetRegVal matches the BreathSpeed
                            // and FlashSpeed index used in the same case: Fast 0, Normal 1, Slow
                            // 2.
                            SetRegVal("LSpeed", 0);
                            // m_LedSpeed is static on the MCU type, so one value is shared by
                            // every MCU instance rather than set per MCU.
                            LedLib2.LED_V4.MCU.m_LedSpeed = LED_SPEED.Fast;

                            for (idx = 0; idx < lstMcu.Count; idx++)
                            {
                                // A zero table entry is skipped, leaving each MCU's current DTR
                                // slot 0 (breath) or slot 1 (flash) value unchanged; the same
                                // entry is checked again on every pass of the loop.
                                if (LedLib2.LED_V4.MCU.BreathSpeed[0] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(0, LedLib2.LED_V4.MCU.BreathSpeed[0]);
                                }

                                if (LedLib2.LED_V4.MCU.FlashSpeed[0] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(1, LedLib2.LED_V4.MCU.FlashSpeed[0]);
                                }
                            }

                            // Each speed case sends its own number to the peripherals object and,
                            // when bSyncRAM is set, to the RAM LED object as the fourth argument
                            // of SetLEDEffect; the numbers differ between the two objects for
                            // Slow.
                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsSpeed(GB_LED_PERIPHERALS.DEVICE_ALL, 9);
                            }

                            if (bSyncRAM)
                            {
                                ram_led_obj.SetLEDEffect(-1, -1, -1, 9, -1, false);
                            }

                            break;
                        }
                    case LED_SPEED.Normal:
                        {
                            SetRegVal("LSpeed", 1);
                            LedLib2.LED_V4.MCU.m_LedSpeed = LED_SPEED.Normal;

                            for (idx = 0; idx < lstMcu.Count; idx++)
                            {
                                if (LedLib2.LED_V4.MCU.BreathSpeed[1] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(0, LedLib2.LED_V4.MCU.BreathSpeed[1]);
                                }

                                if (LedLib2.LED_V4.MCU.FlashSpeed[1] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(1, LedLib2.LED_V4.MCU.FlashSpeed[1]);
                                }
                            }

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsSpeed(GB_LED_PERIPHERALS.DEVICE_ALL, 5);
                            }

                            if (bSyncRAM)
                            {
                                ram_led_obj.SetLEDEffect(-1, -1, -1, 5, -1, false);
                            }

                            break;
                        }
                    case LED_SPEED.Slow:
                        {
                            SetRegVal("LSpeed", 2);
                            LedLib2.LED_V4.MCU.m_LedSpeed = LED_SPEED.Slow;

                            for (idx = 0; idx < lstMcu.Count; idx++)
                            {
                                if (LedLib2.LED_V4.MCU.BreathSpeed[2] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(0, LedLib2.LED_V4.MCU.BreathSpeed[2]);
                                }

                                if (LedLib2.LED_V4.MCU.FlashSpeed[2] != 0)
                                {
                                    lstMcu[idx].SetMcuDTRValue(1, LedLib2.LED_V4.MCU.FlashSpeed[2]);
                                }
                            }

                            if (gb_led_periphs != null)
                            {
                                gb_led_periphs.SetPeriphsSpeed(GB_LED_PERIPHERALS.DEVICE_ALL, 1);
                            }

                            if (bSyncRAM)
                            {
                                ram_led_obj.SetLEDEffect(-1, -1, -1, 0, -1, false);
                            }

                            break;
                        }
                }

                //===== 改變圖樣 =====
                for (idx = 0; idx < lstMcu.Count; idx++)
                {
                    // The two loops are separate, so every MCU gets Set_Mcu_PatternChange before
                    // any MCU gets ReloadSetting.
                    lstMcu[idx].Set_Mcu_PatternChange();
                }

                for (idx = 0; idx < lstMcu.Count; idx++)
                {
                    lstMcu[idx].ReloadSetting();
                }
                // After the reloads and a 200 ms wait, AllStart is called on lstMcu[0] only;
                // lstMcu must hold at least one MCU here, or the index throws
                // ArgumentOutOfRangeException.
                Thread.Sleep(200);

                lstMcu[0].AllStart();
                // ChkWLedState runs last, after the restart.
                ChkWLedState();
            }
            else
            {
                // Without bUseIT7236 no device is touched and the caller gets
                // ERROR_INVALID_OPERATION.
                retVal = ERROR_INVALID_OPERATION;
            }

            return retVal;
        }

        /// <summary>
        /// LED速度及換模式 for 
        /// X299 ZalleRa, X399 Arous, ADOR IO
        /// </summary>
        private UInt32 Set_IT8295_LedSpeed()
        {
            // Applies it8295_sp to the RAM LED object when bSyncRAM is set, then to the
            // peripherals object, then to mcu8295.LSpeed, in that order. Returns 0 on success and
            // ERROR_INVALID_OPERATION when bUseIT8295 is false, LedFuncType is below 1 or the
            // speed is out of range.
            UInt32 retVal = 0;

            if (bUseIT8295)
            {
                LogFile.wrLog("[msg_7418]: Set_IT8295_LedSpeed() is called.", false);

                if (this.LedFuncType < 1) return ERROR_INVALID_OPERATION;
                // Both limits are inclusive: 9 passes and 10 is rejected before any device is
                // touched.
                if (it8295_sp < 0 || it8295_sp > 9) return ERROR_INVALID_OPERATION;

                if (bSyncRAM)
                {
                    ram_led_obj.SetLEDEffect(-1, -1, -1, it8295_sp, -1, false);
                }

                object obj = new object();
                // TestSpeed is read into obj; a null value converts to 0, and a value that can't
                // be converted is logged while IsTestSpeed stays 0, which skips the XML reload.
                GetRegVal("TestSpeed", ref obj);

                int IsTestSpeed = 0;
                try
                {
                    IsTestSpeed = Convert.ToInt32(obj);
                }
                catch (Exception ex)
                {
                    LogFile.wrLog("[ex698]: Set_IT8295_LedSpeed(), " + ex.Message);
                }
                
                if (IsTestSpeed != 0)
                {
                    // With a nonzero TestSpeed, IT8295 timing is reloaded from XML before the new
                    // speed reaches the peripherals and mcu8295.
                    LEDTiming.LoadSpeedValFromXml("IT8295", true);
                }

                if (gb_led_periphs != null)
                {
                    gb_led_periphs.SetPeriphsSpeed(GB_LED_PERIPHERALS.DEVICE_ALL, this.it8295_sp);
                }
                // mcu8295.LSpeed is assigned last, after the RAM and peripherals objects already
                // hold the same value.
                mcu8295.LSpeed = it8295_sp;                
            }
            else
            {
                retVal = ERROR_INVALID_OPERATION;
            }
            
            return retVal;
        }
        #endregion





        #region --- GBLedDev系列 ---
        /// <summary>
        /// Does nothing unless gb_ldev_obj exists and bSyncGBLedDevs is set; only then is
        /// DarkOffAll called on that object.
        /// </summary>
        private void TurnOfAllGLedDev()
        {
            if (gb_ldev_obj == null) return;
            if (!bSyncGBLedDevs) return;

            gb_ldev_obj.DarkOffAll();
        }
        /// <summary>
        /// Handles a connection change from the GB LED device object: logs the state as eight hex
        /// digits (state 5 logs 0x00000005) and then calls AssignExtLedDev so the external device
        /// set is rebuilt.
        /// </summary>
        private void GbLDevChanged(Object sender, GbLDevConntNotifydEventArgs e)
        {
            int gb_led_dev_state = (int)e.conntState;

            #region === Debug Msg ===
            LogFile.wrLog(string.Format("GbLDevChanged() is called(), devState = 0x{0}", gb_led_dev_state.ToString("X8")));
            #endregion
            
            AssignExtLedDev();
        }
        #endregion





        #region --- GBPeripheralsLedAPI系列 ---
        /// <summary>
        /// AssignExtLedDev runs first, then the log, then OnScanPeripheralNotify with bScanDone
        /// set, so listeners see the scan as finished only after the device assignment has run.
        /// </summary>
        private void GbLPphsChanged(Object sender, GbLPeriphsConntNotifydEventArgs e)
        {
            int DevId = e.iDevId;            
            
            AssignExtLedDev();

            #region === Debug Msg ===
            LogFile.wrLog("[msg_447]: GbLPphsChanged(), GB Peripherals device changed.", false);
            #endregion

            ScanPeripheralEventArgs args1 = new ScanPeripheralEventArgs();
            args1.bScanDone = true;
            OnScanPeripheralNotify(args1);
        }
        #endregion





        #region --- ZalleRaLedDevice系列 ---
        /// <summary>
        /// Reads the state from GConntState rather than conntState, logs it as eight hex digits and
        /// calls AssignExtLedDev, the same handling as GbLDevChanged.
        /// </summary>
        private void FenrotorLDevChanged(Object sender, FenrotorLDevConntNotifydEventArgs e)
        {
            int gb_led_dev_state = (int)e.GConntState;

            #region === Debug Msg ===
            LogFile.wrLog(string.Format("FenrotorLDevChanged() is called(), GConntState = 0x{0}", gb_led_dev_state.ToString("X8")));
            #endregion

            AssignExtLedDev();
        }
        #endregion





        #region --- GarleLixLedDevice系列 ---
        /// <summary>
        /// 4. GarleLix LED Device Changed
        /// </summary>
        private void CmLDevChanged(Object sender, CmLDevConntNotifydEventArgs e)
        {
            // Logs conntState as eight hex digits and calls AssignExtLedDev, the same handling as
            // GbLDevChanged.
            int gb_led_dev_state = (int)e.conntState;

            #region === Debug Msg ===
            LogFile.wrLog(string.Format("CmLDevChanged() is called(), devState = 0x{0}", gb_led_dev_state.ToString("X8")));
            #endregion

            AssignExtLedDev();
        }
        #endregion





        #region --- BrinoNo系列 ---
        /// <summary>
        /// 5. BrinoNo Changed
        /// </summary>
        private void CrLDevChanged(Object sender, CrLDevConntNotifydEventArgs e)
        {
            // Logs conntState as eight hex digits and calls AssignExtLedDev, matching the other
            // device-change handlers in this class.
            int gb_led_dev_state = (int)e.conntState;

            #region === Debug Msg ===
            LogFile.wrLog(string.Format("CrLDevChanged() is called(), devState = 0x{0}", gb_led_dev_state.ToString("X8")));
            #endregion

            AssignExtLedDev();
        }
        #endregion





        #region --- 重要私有函數 ---
        private UInt32 LoadAdvData(ref List<Area_class> lstAc)
        {
            UInt32 retVal = 0;
            XmlDocument xmldoc = new XmlDocument();

            return retVal;
        }
        #endregion
    }
}
