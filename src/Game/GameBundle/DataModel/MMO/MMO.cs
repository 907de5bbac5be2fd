/*
 * Declares character and combat enums. Several end in MAX, one past their last real member.
 * Gender, JobID and JobType start with NONE at -1, so their first real member is 0.
 */
using System;
using BaseGame;
using BaseUI;

using UnityEngine;

namespace Game.GameBundle.DataModel.MMO
{

    /// <summary>
    /// Range values are set explicitly from 0 to 3, so reordering the members keeps stored values
    /// stable.
    /// </summary>
    public enum  RangeType {NONE = 0, SHORT = 1, MIDDLE = 2, LONG = 3}
    public enum Gender
    {
        NONE = -1,
        MALE, 
        FEMALE,
        MAX
    }
    public enum Married
    {
        SINGLE,
        MARRIED,
        MAX
    }

    public enum Impact
    {
        NONE, SMASH, SLASH, STAB, SPELL, MAX
    }

    [Flags]
    public enum DamageType
    {
        NORMAL = 0, HEAL, CRITICAL, BLOCK, BLOCK_CRI, PARRY, PARRY_CRI, MISS, HEAL_MP
    }

    public enum JobID
    {
        /// <summary>
        /// TRAVELER is 0 and HUNTHER is 6, so MAX is 7.
        /// </summary>
        NONE    = -1,
        TRAVELER, VANGUARD, FIGHTER, ROGUE, CLERIC, THEMOMANCER, HUNTHER, MAX
    }

    public enum JobType
    {
		NONE = -1,
        MAIN, SUB, MAX
    }

    /// <summary>
    /// Values are fixed from 0 to 12, leaving MAX at 13.
    /// </summary>
    public enum OffHandType // DualWield
    {
        NONE = 0,
        SECONDARY_SWORD = 1,
        BOOK = 2,
        ROSARY = 3,
        DAGGER = 4,
        SHIELD = 5,
        MARBLE = 6,
        PLIERS = 7,
        FRYING_PAN = 8,
        EMBROIDERY_HOOP = 9,
        BEAKER = 10,
        SAW = 11,
        FISHING_ROD = 12,
        MAX
    }

    public enum Loot
    {
        NEED, GREED, PASS
    }

    /// <summary>
    /// Values run on through the groups: TRA takes 1-12, VAN 13-26, CLE 27-41 and THE 42-56, so MAX
    /// is 57.
    /// </summary>
    public enum SkillID
    {
        NONE,
        TRA001, TRA002, TRA003, TRA004, TRA005, TRA006, TRA007, TRA008, TRA009, TRA010, TRA011, TRA012,
        VAN001, VAN002, VAN003, VAN004, VAN005, VAN006, VAN007, VAN008, VAN009, VAN010, VAN011, VAN012, VAN013, VAN014,
        CLE001, CLE002, CLE003, CLE004, CLE005, CLE006, CLE007, CLE008, CLE009, CLE010, CLE011, CLE012, CLE013, CLE014, CLE015,
        THE001, THE002, THE003, THE004, THE005, THE006, THE007, THE008, THE009, THE010, THE011, THE012, THE013, THE014, THE015,
        MAX
    }

    /// <summary>
    /// BG takes 1-17, BJTRA 18-21, BJVAN 22-28, BJCLE 29-36 and BJTHE 37-39, then RELAX is 40,
    /// GLUE_STICK is 41 and MAX is 42.
    /// </summary>
    public enum BuffID
    {
        NONE,
        BG001, BG002, BG003, BG004, BG005, BG006, BG007, BG008, BG009, BG010, BG011, BG012, BG013, BG014, BG015, BG016, BG017,
        BJTRA001, BJTRA002, BJTRA003, BJTRA004,
        BJVAN001, BJVAN002, BJVAN003, BJVAN004, BJVAN005, BJVAN006, BJVAN007,
        BJCLE001, BJCLE002, BJCLE003, BJCLE004, BJCLE005, BJCLE006, BJCLE007, BJCLE008,
        BJTHE001, BJTHE002, BJTHE003,
        RELAX,
        GLUE_STICK,
        MAX
    }

}
