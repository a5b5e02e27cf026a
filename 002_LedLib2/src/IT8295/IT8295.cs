/*
 * Defines byte-sized lighting modes and array patterns, plus an array-control version switch; Null
 * and Off are separate values.
 */
using System;

namespace LedLib2.IT8295
{
    /// <summary>
    /// None is zero, so an unset value means no array control.
    /// </summary>
    public enum ArrayCtrl
    {
        None = 0,
        Ver1 = 1
    }

    /// <summary>
    /// Backed by byte, so each pattern fits one byte, with Off as zero.
    /// </summary>
    public enum ArrayPattern : byte
    {
        Off         = 0,
        Pattern1    = 1,  // A8_blue: Blue all, A8_xxx: Rows: 1,2,5 Red
        Pattern2    = 2,
        Pattern3    = 3,  // A8_blue: diagonal
        Pattern4    = 4,
        Pattern5    = 5,
        Pattern6    = 6
    }

    // from "CommonDefine.h"
    public enum LMode_8295 : byte
    {
        Null                           = 0,
        Pulse                          = 1,
        Music                          = 2,
        Cycle                          = 3,
        Static                         = 4,
        Flash                          = 5,
        Random                         = 6,
        Intelligent                    = 7,
        Transition                     = 8,
        Demo                           = 9,
        Wave                           = 10,
        /// <summary>
        /// TimerWave shares value 10 with Wave, so converting 10 to text may give either name.
        /// </summary>
        TimerWave                      = Wave,
        StarSlide                      = 11,
        Meteor                         = 12,
        Shaking                        = 13,
        Explode                        = 14,
        Recover                        = 15,
        DoubleMeteor                   = 16,
        ColorStack                     = 17,
        ColorRain                      = 18,
        AllWave                        = 19,
        /// <summary>
        /// Values from 100 sit apart from the 0 to 19 run; Off is 103, not 0.
        /// </summary>
        DFlash                         = 100,
        FlashUseBeatMode               = 101,
        DFlashUseBeatMode              = 102,
        Off                            = 103
    }
}
