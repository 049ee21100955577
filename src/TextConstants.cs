/*
 * Defines one short constant for each named piece of text, with values running from 0 to 388.
 * There are no gaps or repeats, and each value is one more than the constant declared before it,
 * so declaration order and numeric order match. The class holds no state and no methods. Its
 * values are compile-time constants, which C# copies into every place that reads them, so code
 * built against an older copy keeps the old numbers until it is rebuilt. Any list these numbers
 * index into must hold its entries in exactly this order.
 */
namespace Implode
{
    /// <summary>
    /// Contains constants that represent the indices of the game's translated strings.
    /// </summary>
    class TextConstants
    {
        /// <summary>
        /// Zone names take 0 through 14 in zone order, so the name for zone n is TEXT_ZONE_1_NAME +
        /// (n - 1). For zone 7 that is 0 + 6 = 6, which equals TEXT_ZONE_7_NAME. The sum only holds
        /// for n from 1 to 15, because 15 is already TEXT_OPTIONS.
        /// </summary>
        public const short TEXT_ZONE_1_NAME = 0;
        public const short TEXT_ZONE_2_NAME = 1;
        public const short TEXT_ZONE_3_NAME = 2;
        public const short TEXT_ZONE_4_NAME = 3;
        public const short TEXT_ZONE_5_NAME = 4;
        public const short TEXT_ZONE_6_NAME = 5;
        public const short TEXT_ZONE_7_NAME = 6;
        public const short TEXT_ZONE_8_NAME = 7;
        public const short TEXT_ZONE_9_NAME = 8;
        public const short TEXT_ZONE_10_NAME = 9;
        public const short TEXT_ZONE_11_NAME = 10;
        public const short TEXT_ZONE_12_NAME = 11;
        public const short TEXT_ZONE_13_NAME = 12;
        public const short TEXT_ZONE_14_NAME = 13;
        public const short TEXT_ZONE_15_NAME = 14;
        /// <summary>
        /// The first entry that is not a zone name takes 15, right after the last zone name at 14.
        /// Inserting another zone name here would shift this value and every later one by one.
        /// </summary>
        public const short TEXT_OPTIONS = 15;
        public const short TEXT_RESUME = 16;
        public const short TEXT_PAUSED = 17;
        /// <summary>
        /// The button run from 18 to 36 does not hold every button entry. More TEXT_BUTTON_
        /// constants appear at 111 to 113, 164, 166 and further on, so the BUTTON prefix marks no
        /// single numeric range and bounds checks against 18 and 36 miss them.
        /// </summary>
        public const short TEXT_BUTTON_YES = 18;
        public const short TEXT_BUTTON_NO = 19;
        public const short TEXT_BUTTON_BACK = 20;
        public const short TEXT_BUTTON_CREDITS = 21;
        public const short TEXT_BUTTON_RETRY = 22;
        public const short TEXT_BUTTON_SUPPORT = 23;
        public const short TEXT_BUTTON_LATER = 24;
        public const short TEXT_BUTTON_CANCEL = 25;
        public const short TEXT_BUTTON_REMOVE = 26;
        public const short TEXT_BUTTON_PROJECT_SELECT = 27;
        public const short TEXT_BUTTON_PLAY = 28;
        public const short TEXT_BUTTON_SUBMIT_ONLINE = 29;
        /// <summary>
        /// PREV_100 and NEXT_100 are adjacent at 30 and 31. The 100 appears only in the names and
        /// has no numeric link to the values.
        /// </summary>
        public const short TEXT_BUTTON_PREV_100 = 30;
        public const short TEXT_BUTTON_NEXT_100 = 31;
        public const short TEXT_BUTTON_CONFIRM = 32;
        public const short TEXT_BUTTON_TIPS = 33;
        public const short TEXT_BUTTON_UPGRADE = 34;
        public const short TEXT_BUTTON_CHECK_RUBBLE = 35;
        public const short TEXT_BUTTON_PRESS_TO_CONTINUE = 36;
        public const short TEXT_GO_NEXT_PROJECT = 37;
        public const short TEXT_GO_PROJECT_SELECT = 38;
        public const short TEXT_NEXT_PROJECT = 39;
        public const short TEXT_NEXT_ZONE = 40;
        public const short TEXT_PREVIOUS_ZONE = 41;
        public const short TEXT_ZONE_UNLOCKED = 42;
        public const short TEXT_HIGH_SCORE = 43;
        /// <summary>
        /// Messages and their _DESC partners are not interleaved. TEXT_FAILED_TO_CONNECT is 44
        /// while its _DESC is 47, and TEXT_SUBMISSION_FAILED is 46 while its _DESC is 48, so no
        /// fixed offset leads from a message to its partner. TEXT_HANDICAP_ADJUSTED and its _DESC
        /// happen to sit side by side at 49 and 50.
        /// </summary>
        public const short TEXT_FAILED_TO_CONNECT = 44;
        public const short TEXT_SCORE_SUBMITTED = 45;
        public const short TEXT_SUBMISSION_FAILED = 46;
        public const short TEXT_FAILED_TO_CONNECT_DESC = 47;
        public const short TEXT_SUBMISSION_FAILED_DESC = 48;
        public const short TEXT_HANDICAP_ADJUSTED = 49;
        public const short TEXT_HANDICAP_ADJUSTED_DESC = 50;
        /// <summary>
        /// The NOTIF_HDR run spans 51 to 56 and the NOTIF_TXT run spans 57 to 64, six entries
        /// against eight. Adding 6 to an HDR value only lands on the matching TXT for ZONE_UNLOCKED
        /// (51 to 57) and ONLINE_UNLOCKED (52 to 58). ZONE_CLEARED goes from 54 to 62, an offset of
        /// 8. TEXT_NOTIF_TXT_ALL_PROJECTS_CLEAR sits apart at 139.
        /// </summary>
        public const short TEXT_NOTIF_HDR_ZONE_UNLOCKED = 51;
        public const short TEXT_NOTIF_HDR_ONLINE_UNLOCKED = 52;
        public const short TEXT_NOTIF_HDR_HANDICAP_UNLOCKED = 53;
        public const short TEXT_NOTIF_HDR_ZONE_CLEARED = 54;
        public const short TEXT_NOTIF_HDR_ZONE_ALL_S_GRADE = 55;
        public const short TEXT_NOTIF_HDR_ALL_PROJECTS_S = 56;
        public const short TEXT_NOTIF_TXT_ZONE_UNLOCKED = 57;
        public const short TEXT_NOTIF_TXT_ONLINE_UNLOCKED = 58;
        public const short TEXT_NOTIF_TXT_PASS_LINE_10 = 59;
        public const short TEXT_NOTIF_TXT_PASS_LINE_20 = 60;
        public const short TEXT_NOTIF_TXT_BLOCKER = 61;
        public const short TEXT_NOTIF_TXT_ZONE_CLEARED = 62;
        public const short TEXT_NOTIF_TXT_ZONE_ALL_S_GRADE = 63;
        public const short TEXT_NOTIF_TXT_ALL_PROJECTS_S = 64;
        /// <summary>
        /// HELP entries are spread out rather than grouped. They sit at 65 to 70, at the tips from
        /// 115, at TEXT_HELP_GENERAL_TOUCH (135), and in several sets between 146 and 162. No
        /// single range check covers every HELP constant.
        /// </summary>
        public const short TEXT_HELP_RAISE_PASS_LINE = 65;
        public const short TEXT_HELP_BLOCKERS = 66;
        public const short TEXT_HELP_BLAST_BOMBS = 67;
        public const short TEXT_HELP_NEARBY_BUILDINGS = 68;
        public const short TEXT_HELP_GENERAL = 69;
        public const short TEXT_HELP_STEEL_FRAMES = 70;
        /// <summary>
        /// The five CLEAR_ entries run without a break from 71 to 75, so a loop from
        /// TEXT_CLEAR_HEIGHT_BONUS to TEXT_CLEAR_TITLE inclusive visits exactly these five.
        /// TEXT_CLEAR_DATA at 268 is not part of this run.
        /// </summary>
        public const short TEXT_CLEAR_HEIGHT_BONUS = 71;
        public const short TEXT_CLEAR_UNUSED_BOMB_BONUS = 72;
        public const short TEXT_CLEAR_DETONATION_POINTS = 73;
        public const short TEXT_CLEAR_HANDICAP_PENALTIES = 74;
        public const short TEXT_CLEAR_TITLE = 75;
        /// <summary>
        /// The OPTION_ run from 76 to 93 mixes setting names with their choices. The pass-line
        /// choices at 83, 84 and 85 are consecutive, so a choice c from 0 to 2 maps to
        /// TEXT_OPTION_PASSLINE_0FT + c; c = 2 gives 85, TEXT_OPTION_PASSLINE_20FT. Other OPTION
        /// values lie outside this run, at 156 to 158, 387 and 388.
        /// </summary>
        public const short TEXT_OPTION_RAISE_PASSLINE = 76;
        public const short TEXT_OPTION_CONCRETE_BLOCKER = 77;
        public const short TEXT_OPTION_HANDICAPS = 78;
        public const short TEXT_OPTION_CONTROLS = 79;
        public const short TEXT_OPTION_BGSOUND = 80;
        public const short TEXT_OPTION_MUSIC = 81;
        public const short TEXT_OPTION_EFFECTS = 82;
        public const short TEXT_OPTION_PASSLINE_0FT = 83;
        public const short TEXT_OPTION_PASSLINE_10FT = 84;
        public const short TEXT_OPTION_PASSLINE_20FT = 85;
        public const short TEXT_OPTION_CONTROL_DRAG = 86;
        public const short TEXT_OPTION_CONTROL_TOUCH = 87;
        public const short TEXT_OPTION_MAGNIFIER = 88;
        public const short TEXT_OPTION_BOMB_PLACEMENT = 89;
        /// <summary>
        /// The three TEXT_OPTION_AUDIO_ choices take 90 to 92, and the setting name
        /// TEXT_OPTION_AUDIO comes after them at 93. In the pass-line and control groups the
        /// setting name (76, 79) comes before the choices, so choice positions can't be found from
        /// the setting name the same way in every group.
        /// </summary>
        public const short TEXT_OPTION_AUDIO_GAME = 90;
        public const short TEXT_OPTION_AUDIO_OFF = 91;
        public const short TEXT_OPTION_AUDIO_IPOD = 92;
        public const short TEXT_OPTION_AUDIO = 93;
        public const short TEXT_FAILED_TITLE = 94;
        /// <summary>
        /// RECORDS text is split between two places. This block covers 95 to 104, where the two
        /// PAYOUT parts are adjacent at 101 and 102. The RECORDS column entries come much later, at
        /// 330 to 333.
        /// </summary>
        public const short TEXT_RECORDS = 95;
        public const short TEXT_MY_RECORDS = 96;
        public const short TEXT_WORLDWIDE_BEST = 97;
        public const short TEXT_UNLOCK_TO_SUBMIT = 98;
        public const short TEXT_S_GRADE_DEMOLITIONS = 99;
        public const short TEXT_SUCCESSFUL_DEMOLITIONS = 100;
        public const short TEXT_RECORDS_PAYOUT_PART1 = 101;
        public const short TEXT_RECORDS_PAYOUT_PART2 = 102;
        public const short TEXT_RECORDS_NO_ONLINE_SCORES = 103;
        public const short TEXT_RECORDS_NO_LOCAL_SCORES = 104;
        /// <summary>
        /// The six PROGRESS entries run without a break from 105 to 110. A rank r counted from 0
        /// maps to TEXT_PROGRESS_GREENHORN + r, so r = 3 gives 108, TEXT_PROGRESS_EXPERT. Any r
        /// above 5 runs into TEXT_BUTTON_CASUAL at 111.
        /// </summary>
        public const short TEXT_PROGRESS_GREENHORN = 105;
        public const short TEXT_PROGRESS_KEEPBLASTIN = 106;
        public const short TEXT_PROGRESS_UNBELIEVABLE = 107;
        public const short TEXT_PROGRESS_EXPERT = 108;
        public const short TEXT_PROGRESS_KING = 109;
        public const short TEXT_PROGRESS_DEVELOPER = 110;
        /// <summary>
        /// The three difficulty buttons take 111 to 113, so d from 0 to 2 gives TEXT_BUTTON_CASUAL
        /// + d; d = 1 gives 112. TEXT_BUTTON_EXPERT (113) and TEXT_PROGRESS_EXPERT (108) share a
        /// word but are different values.
        /// </summary>
        public const short TEXT_BUTTON_CASUAL = 111;
        public const short TEXT_BUTTON_VETERAN = 112;
        public const short TEXT_BUTTON_EXPERT = 113;
        public const short TEXT_HARDER_DIFFICULTIES = 114;
        /// <summary>
        /// Tip 6 has two parts, 6A at 120 and 6B at 121, so a tip number n does not map to a value
        /// by one formula. TEXT_HELP_TIP_1 + (n - 1) is right up to n = 6, where it lands on 6A.
        /// From n = 7 the offset is n: tip 7 is 115 + 7 = 122, and tip 9 is 124.
        /// </summary>
        public const short TEXT_HELP_TIP_1 = 115;
        public const short TEXT_HELP_TIP_2 = 116;
        public const short TEXT_HELP_TIP_3 = 117;
        public const short TEXT_HELP_TIP_4 = 118;
        public const short TEXT_HELP_TIP_5 = 119;
        public const short TEXT_HELP_TIP_6A = 120;
        public const short TEXT_HELP_TIP_6B = 121;
        public const short TEXT_HELP_TIP_7 = 122;
        public const short TEXT_HELP_TIP_8 = 123;
        public const short TEXT_HELP_TIP_9 = 124;
        public const short TEXT_POPUP_PLACE_BOMBS = 125;
        public const short TEXT_POPUP_SELECT_DIFFICULTY = 126;
        /// <summary>
        /// The CHEAT option entries run without a break from 127 to 131: the name, then OFF and ON,
        /// then the two save answers. TEXT_CHEAT_ADDON and TEXT_CHEAT_NO_HIGH_SCORE follow at 133
        /// and 134, with TEXT_VIP_POPUP_TEXT between them at 132.
        /// </summary>
        public const short TEXT_OPTIONS_CHEAT_NAME = 127;
        public const short TEXT_OPTIONS_CHEAT_OFF = 128;
        public const short TEXT_OPTIONS_CHEAT_ON = 129;
        public const short TEXT_OPTIONS_CHEAT_YES_SAVE = 130;
        public const short TEXT_OPTIONS_CHEAT_NO_SAVE = 131;
        public const short TEXT_VIP_POPUP_TEXT = 132;
        public const short TEXT_CHEAT_ADDON = 133;
        public const short TEXT_CHEAT_NO_HIGH_SCORE = 134;
        public const short TEXT_HELP_GENERAL_TOUCH = 135;
        public const short TEXT_POPUP_CLEAR_DATA = 136;
        public const short TEXT_POPUP_CRACKED_VERSION = 137;
        public const short TEXT_TIPS_TEXTVIEW = 138;
        public const short TEXT_NOTIF_TXT_ALL_PROJECTS_CLEAR = 139;
        /// <summary>
        /// The six UNLOCKED popups run from 140 to 145, so u from 0 to 5 gives
        /// TEXT_POPUP_ENGINEER_UNLOCKED + u; u = 5 gives 145, TEXT_POPUP_GALAXY_UNLOCKED. These
        /// values differ from the NOTIF UNLOCKED entries at 51 to 53, 57 and 58.
        /// </summary>
        public const short TEXT_POPUP_ENGINEER_UNLOCKED = 140;
        public const short TEXT_POPUP_WAYFARER_UNLOCKED = 141;
        public const short TEXT_POPUP_OUTDOORS_UNLOCKED = 142;
        public const short TEXT_POPUP_PRODIGY_UNLOCKED = 143;
        public const short TEXT_POPUP_DIRECTOR_UNLOCKED = 144;
        public const short TEXT_POPUP_GALAXY_UNLOCKED = 145;
        public const short TEXT_HELP_DIR_BOMBS_1 = 146;
        public const short TEXT_HELP_DIR_BOMBS_2 = 147;
        public const short TEXT_HELP_DIR_BOMBS_3 = 148;
        public const short TEXT_HELP_NATURE_1 = 149;
        public const short TEXT_HELP_NATURE_2 = 150;
        public const short TEXT_HELP_NATURE_3 = 151;
        public const short TEXT_HELP_NATURE_4 = 152;
        public const short TEXT_HELP_DELAY_BOMBS_1 = 153;
        public const short TEXT_HELP_DELAY_BOMBS_2 = 154;
        public const short TEXT_HELP_DELAY_BOMBS_3 = 155;
        /// <summary>
        /// Three OPTION entries at 156 to 158 sit between the DELAY_BOMBS help set (153 to 155) and
        /// the BLACK_HOLE help set (159 to 161). A range check over 146 to 162 meant for help text
        /// would take them in as well.
        /// </summary>
        public const short TEXT_OPTION_FAILPOPUP = 156;
        public const short TEXT_OPTION_CONTROL_QUICK = 157;
        public const short TEXT_OPTION_CONTROL_WAIT = 158;
        public const short TEXT_HELP_BLACK_HOLE_1 = 159;
        public const short TEXT_HELP_BLACK_HOLE_2 = 160;
        public const short TEXT_HELP_BLACK_HOLE_3 = 161;
        public const short TEXT_HELP_LOW_GRAV = 162;
        public const short TEXT_PLEASE_RATE = 163;
        public const short TEXT_BUTTON_FIND = 164;
        public const short TEXT_DL_ZONES_CATEGORIES = 165;
        public const short TEXT_BUTTON_DELETE = 166;
        public const short TEXT_BUTTON_REPORT_CONCERN = 167;
        public const short TEXT_PSELECT_CUSTOM_NO_ZONES = 168;
        public const short TEXT_POPUP_DELETE = 169;
        public const short TEXT_BUTTON_LOGIN = 170;
        public const short TEXT_BUTTON_REGISTER = 171;
        public const short TEXT_BUTTON_RETRIEVE = 172;
        public const short TEXT_BUTTON_REMEMBER_PASSWORD = 173;
        public const short TEXT_LOGIN_USERNAME = 174;
        public const short TEXT_LOGIN_PASSWORD = 175;
        public const short TEXT_LOGIN_NOT_A_MEMBER = 176;
        public const short TEXT_LOGIN_FORGOT_ACCOUNT_INFO = 177;
        public const short TEXT_LOGIN_DESIRED_USERNAME = 178;
        public const short TEXT_LOGIN_REENTER_PASSWORD = 179;
        /// <summary>
        /// The five CONNECTING entries take 180 to 184, so step s from 1 to 5 gives
        /// TEXT_CONNECTING_1 + (s - 1); s = 5 gives 184. A sixth step would land on 185,
        /// TEXT_POPUP_CANT_CONNECT_1, not on another CONNECTING entry.
        /// </summary>
        public const short TEXT_CONNECTING_1 = 180;
        public const short TEXT_CONNECTING_2 = 181;
        public const short TEXT_CONNECTING_3 = 182;
        public const short TEXT_CONNECTING_4 = 183;
        public const short TEXT_CONNECTING_5 = 184;
        public const short TEXT_POPUP_CANT_CONNECT_1 = 185;
        public const short TEXT_POPUP_CANT_CONNECT_2 = 186;
        public const short TEXT_POPUP_CANT_CONNECT_3 = 187;
        public const short TEXT_POPUP_ACCOUNT_CREATED = 188;
        /// <summary>
        /// The eleven registration errors run without a break from 189 to 199, so error e maps to
        /// TEXT_POPUP_ERROR_REG_1 + (e - 1); e = 11 gives 199. Only e from 1 to 11 lands on a REG
        /// entry. e = 0 gives 188, TEXT_POPUP_ACCOUNT_CREATED, and e = 12 gives 200,
        /// TEXT_LOGIN_FORGOT_USERNAME.
        /// </summary>
        public const short TEXT_POPUP_ERROR_REG_1 = 189;
        public const short TEXT_POPUP_ERROR_REG_2 = 190;
        public const short TEXT_POPUP_ERROR_REG_3 = 191;
        public const short TEXT_POPUP_ERROR_REG_4 = 192;
        public const short TEXT_POPUP_ERROR_REG_5 = 193;
        public const short TEXT_POPUP_ERROR_REG_6 = 194;
        public const short TEXT_POPUP_ERROR_REG_7 = 195;
        public const short TEXT_POPUP_ERROR_REG_8 = 196;
        public const short TEXT_POPUP_ERROR_REG_9 = 197;
        public const short TEXT_POPUP_ERROR_REG_10 = 198;
        public const short TEXT_POPUP_ERROR_REG_11 = 199;
        public const short TEXT_LOGIN_FORGOT_USERNAME = 200;
        public const short TEXT_LOGIN_FORGOT_PASSWORD = 201;
        public const short TEXT_BUTTON_GET_NAME = 202;
        public const short TEXT_POPUP_WRITE_ERROR_SPACE = 203;
        public const short TEXT_PLEASE_TYPE = 204;
        /// <summary>
        /// The 25 tutorial entries from 205 to 229 cover eleven step numbers, and lettered parts
        /// mean a step number can't be turned into a value by a fixed offset. Step 3 starts at 207
        /// and step 4 at 209. Step 8 starts at 220 because step 7 fills five slots, 215 to 219.
        /// </summary>
        public const short TEXT_ETUTORIAL_STEP_1 = 205;
        public const short TEXT_ETUTORIAL_STEP_2 = 206;
        public const short TEXT_ETUTORIAL_STEP_3A = 207;
        public const short TEXT_ETUTORIAL_STEP_3B = 208;
        public const short TEXT_ETUTORIAL_STEP_4A = 209;
        public const short TEXT_ETUTORIAL_STEP_4B = 210;
        public const short TEXT_ETUTORIAL_STEP_5A = 211;
        public const short TEXT_ETUTORIAL_STEP_5B = 212;
        public const short TEXT_ETUTORIAL_STEP_6A = 213;
        public const short TEXT_ETUTORIAL_STEP_6B = 214;
        public const short TEXT_ETUTORIAL_STEP_7A = 215;
        public const short TEXT_ETUTORIAL_STEP_7B = 216;
        public const short TEXT_ETUTORIAL_STEP_7C = 217;
        public const short TEXT_ETUTORIAL_STEP_7D = 218;
        public const short TEXT_ETUTORIAL_STEP_7E = 219;
        public const short TEXT_ETUTORIAL_STEP_8A = 220;
        public const short TEXT_ETUTORIAL_STEP_8B = 221;
        public const short TEXT_ETUTORIAL_STEP_8C = 222;
        public const short TEXT_ETUTORIAL_STEP_8D = 223;
        public const short TEXT_ETUTORIAL_STEP_9A = 224;
        public const short TEXT_ETUTORIAL_STEP_9B = 225;
        public const short TEXT_ETUTORIAL_STEP_10A = 226;
        public const short TEXT_ETUTORIAL_STEP_10B = 227;
        public const short TEXT_ETUTORIAL_STEP_10C = 228;
        public const short TEXT_ETUTORIAL_STEP_11 = 229;
        public const short TEXT_BUTTON_EDIT = 230;
        public const short TEXT_BUTTON_DONE = 231;
        public const short TEXT_BUTTON_CREATE_ZONE = 232;
        public const short TEXT_PSELECT_LABEL_MY_CUSTOM = 233;
        public const short TEXT_BUTTON_EDITOR = 234;
        public const short TEXT_BUTTON_YES_PLEASE = 235;
        public const short TEXT_BUTTON_NO_THANKS = 236;
        public const short TEXT_EDITOR_POPUP_PERFORM_TUTORIAL = 237;
        public const short TEXT_EDITOR_EXIT_KEEP_CHANGES = 238;
        public const short TEXT_EDITOR_EXIT_DISCARD_CHANGES = 239;
        public const short TEXT_EDITOR_POPOVER_TEST = 240;
        public const short TEXT_CUSTOM_EXPERT_CLEARED = 241;
        public const short TEXT_POPUP_FAILED_CREATE_ZONE = 242;
        public const short TEXT_ZONE_SUBMIT_REMINDER_3 = 243;
        public const short TEXT_POPUP_CONNECTING_ZONE_NAME = 244;
        public const short TEXT_EDITOR_CANT_CHANGE_BOMBS = 245;
        public const short TEXT_ZONE_MAX_REACHED = 246;
        public const short TEXT_ZONE_NAME_EXISTS = 247;
        public const short TEXT_ZONE_NAME_INVALID = 248;
        /// <summary>
        /// EDITOR entries run without a break from 249 to 262, fourteen values from RESET_PROJECT
        /// through SETTING_SHOW_TUTORIAL. Other EDITOR values sit at 237 to 240 and at 245.
        /// </summary>
        public const short TEXT_EDITOR_RESET_PROJECT = 249;
        public const short TEXT_EDITOR_ALL_CHANGES_LOST = 250;
        public const short TEXT_EDITOR_REMINDER_DELETE_FRAME = 251;
        public const short TEXT_EDITOR_SAVE_NEW_PROJECT = 252;
        public const short TEXT_EDITOR_SAVE_REPLACE_OLD = 253;
        public const short TEXT_EDITOR_SAVE_EXIT_SCORE = 254;
        public const short TEXT_EDITOR_MAX_FRAMES_REACHED = 255;
        public const short TEXT_EDITOR_INVALID_PASSLINE = 256;
        public const short TEXT_EDITOR_NOT_ENOUGH_FRAMES = 257;
        public const short TEXT_EDITOR_NOT_ENOUGH_CONCRETE = 258;
        public const short TEXT_EDITOR_TEST_CLEAR_MESSAGE = 259;
        public const short TEXT_EDITOR_SETTING_GRID = 260;
        public const short TEXT_EDITOR_SETTING_SNAP_FRAMES = 261;
        public const short TEXT_EDITOR_SETTING_SHOW_TUTORIAL = 262;
        public const short TEXT_BUTTON_EXIT = 263;
        public const short TEXT_BUTTON_TEST = 264;
        public const short TEXT_BUTTON_EXIT_WITH_SCORE = 265;
        public const short TEXT_BUTTON_DELETE_ZONE = 266;
        public const short TEXT_POPUP_TOO_MANY_OVERLAPS = 267;
        public const short TEXT_CLEAR_DATA = 268;
        public const short TEXT_SUBMIT_NO_NAME_ENTERED = 269;
        public const short TEXT_SUBMIT_NO_SCORES_YET = 270;
        public const short TEXT_POPUP_CANT_DETONATE = 271;
        public const short TEXT_CHOOSE_DIFFICULTY = 272;
        /// <summary>
        /// The HDR entries from 273 to 294 form a run of 22 with no gaps. More HDR values sit at
        /// 305, 307 to 316, 363, 364 and 371. TEXT_HDR_MY_RECORDS (280) and TEXT_MY_RECORDS (96)
        /// are separate values.
        /// </summary>
        public const short TEXT_HDR_CANT_ADD_ZONE = 273;
        public const short TEXT_HDR_CHANGE_TEMPLATE = 274;
        public const short TEXT_HDR_DELETE = 275;
        public const short TEXT_HDR_KEEP_CHANGES = 276;
        public const short TEXT_HDR_DISCARD_CHANGES = 277;
        public const short TEXT_HDR_CANT_TEST_YET = 278;
        public const short TEXT_HDR_ERROR = 279;
        public const short TEXT_HDR_MY_RECORDS = 280;
        public const short TEXT_HDR_RECORDS = 281;
        public const short TEXT_HDR_SELECT_A_PROJECT = 282;
        public const short TEXT_HDR_CANT_EXIT = 283;
        public const short TEXT_HDR_CANT_ADD_BLOCK = 284;
        public const short TEXT_HDR_SUCCESS = 285;
        public const short TEXT_HDR_EXIT = 286;
        public const short TEXT_HDR_FAILED_TO_CONNECT = 287;
        public const short TEXT_HDR_CLEAR_DATA = 288;
        public const short TEXT_HDR_CONFIRM_SUBMISSION = 289;
        public const short TEXT_HDR_REMOVE_BOMBS = 290;
        public const short TEXT_HDR_TUTORIAL = 291;
        public const short TEXT_HDR_WELCOME = 292;
        public const short TEXT_HDR_CANT_SUBMIT = 293;
        public const short TEXT_HDR_SUBMISSION_FAILED = 294;
        public const short TEXT_WORLDWIDE_RANK = 295;
        /// <summary>
        /// The five LEADERBOARD entries take 296 to 300, so a column c from 0 to 4 gives
        /// TEXT_LEADERBOARD_RANK + c; c = 4 gives 300, TEXT_LEADERBOARD_DATE. TEXT_WORLDWIDE_RANK
        /// at 295 sits just before this run but has a different prefix.
        /// </summary>
        public const short TEXT_LEADERBOARD_RANK = 296;
        public const short TEXT_LEADERBOARD_NAME = 297;
        public const short TEXT_LEADERBOARD_PAYOUT = 298;
        public const short TEXT_LEADERBOARD_APLUS = 299;
        public const short TEXT_LEADERBOARD_DATE = 300;
        public const short TEXT_BUTTON_PLAY_CREATE = 301;
        public const short TEXT_BUTTON_HELP_OPTIONS = 302;
        public const short TEXT_BUTTON_ACHIEVEMENTS = 303;
        public const short TEXT_BUTTON_UNLOCK_FULL = 304;
        public const short TEXT_HDR_ADD_ZONE = 305;
        public const short TEXT_ENTER_ZONE_NAME = 306;
        public const short TEXT_HDR_SETTINGS = 307;
        public const short TEXT_HDR_CHOOSE_BOMBS = 308;
        public const short TEXT_HDR_RENAME_REQUIRED = 309;
        public const short TEXT_HDR_ALL_PROJECTS_CLEARED = 310;
        public const short TEXT_HDR_ALL_PROJECTS_APLUS = 311;
        public const short TEXT_HDR_ACCOUNT_REGISTRATION = 312;
        public const short TEXT_HDR_ACCOUNT_RETRIEVAL = 313;
        public const short TEXT_HDR_CHOOSE_A_TEMPLATE = 314;
        public const short TEXT_HDR_ZONE_APLUS = 315;
        public const short TEXT_HDR_ZONE_FULLY_CLEARED = 316;
        public const short TEXT_BEST_DEMOLITION = 317;
        public const short TEXT_BLOCKS = 318;
        public const short TEXT_HUD_PROJECT = 319;
        public const short TEXT_POPUP_REMOVE_BOMBS = 320;
        public const short TEXT_HUD_APLUS_SCORE = 321;
        public const short TEXT_POPUP_CONFIRM_PROJ_DELETE = 322;
        /// <summary>
        /// The seven CATEGORY entries run from 323 to 329, so k from 0 to 6 gives TEXT_CATEGORY_NEW
        /// + k; k = 6 gives 329, TEXT_CATEGORY_CHALLENGE. k = 7 would reach 330,
        /// TEXT_RECORDS_PROJECTS_CLEARED.
        /// </summary>
        public const short TEXT_CATEGORY_NEW = 323;
        public const short TEXT_CATEGORY_TOPRATED = 324;
        public const short TEXT_CATEGORY_POPULAR = 325;
        public const short TEXT_CATEGORY_RANDOM = 326;
        public const short TEXT_CATEGORY_DESIGN = 327;
        public const short TEXT_CATEGORY_MISC = 328;
        public const short TEXT_CATEGORY_CHALLENGE = 329;
        public const short TEXT_RECORDS_PROJECTS_CLEARED = 330;
        public const short TEXT_RECORDS_ZONE = 331;
        public const short TEXT_RECORDS_PAYOUT = 332;
        public const short TEXT_RECORDS_GRADE = 333;
        public const short TEXT_PROJ_SELECT_COMPLETE_A = 334;
        public const short TEXT_PROJ_SELECT_COMPLETE_B = 335;
        /// <summary>
        /// These seven buttons run without a break from 336 to 342, from PAUSE through
        /// CHANGE_BOMBS.
        /// </summary>
        public const short TEXT_BUTTON_PAUSE = 336;
        public const short TEXT_BUTTON_REMOVE_BOMBS = 337;
        public const short TEXT_BUTTON_PAN_ZOOM = 338;
        public const short TEXT_BUTTON_END = 339;
        public const short TEXT_BUTTON_TEMPLATES = 340;
        public const short TEXT_BUTTON_SETTINGS = 341;
        public const short TEXT_BUTTON_CHANGE_BOMBS = 342;
        public const short TEXT_CUSTOM = 343;
        public const short TEXT_MORE_ZONES_TO_UNLOCK = 344;
        public const short TEXT_CREATOR_BY = 345;
        /// <summary>
        /// The fourteen TEMPLATE entries run from 346 to 359, so t from 0 to 13 gives
        /// TEXT_TEMPLATE_FLAT_GROUND + t. For example, t = 8 gives 354, TEXT_TEMPLATE_LOW_GRAVITY,
        /// and t = 13 gives 359, TEXT_TEMPLATE_TWO_BOULDERS.
        /// </summary>
        public const short TEXT_TEMPLATE_FLAT_GROUND = 346;
        public const short TEXT_TEMPLATE_BUILDING = 347;
        public const short TEXT_TEMPLATE_TWO_BUILDINGS = 348;
        public const short TEXT_TEMPLATE_SIDE_HILL = 349;
        public const short TEXT_TEMPLATE_MIDDLE_HILL = 350;
        public const short TEXT_TEMPLATE_RIVER = 351;
        public const short TEXT_TEMPLATE_TWO_RIVERS = 352;
        public const short TEXT_TEMPLATE_WINDY = 353;
        public const short TEXT_TEMPLATE_LOW_GRAVITY = 354;
        public const short TEXT_TEMPLATE_RIVER_SIDE_HILL = 355;
        public const short TEXT_TEMPLATE_BUILDING_WINDY = 356;
        public const short TEXT_TEMPLATE_RIVER_BOULDER = 357;
        public const short TEXT_TEMPLATE_BOULDER = 358;
        public const short TEXT_TEMPLATE_TWO_BOULDERS = 359;
        /// <summary>
        /// POPUP and HDR pairs have no fixed offset between them. TEXT_POPUP_UPSELL is 360 while
        /// TEXT_HDR_UPSELL is 364, but TEXT_POPUP_UPDATE_REQUIRED at 370 is followed directly by
        /// TEXT_HDR_UPDATE_REQUIRED at 371.
        /// </summary>
        public const short TEXT_POPUP_UPSELL = 360;
        public const short TEXT_POPUP_FEATURE_NOT_AVAIL = 361;
        public const short TEXT_POPUP_SIGN_IN_XBL = 362;
        public const short TEXT_HDR_TRIAL_VERSION = 363;
        public const short TEXT_HDR_UPSELL = 364;
        public const short TEXT_TUTORIAL_ENDCAP_BTNS = 365;
        public const short TEXT_TUTORIAL_MATERIAL_BTNS = 366;
        public const short TEXT_TUTORIAL_DUPLICATE_BLOCK = 367;
        public const short TEXT_BUTTON_CHANGE_LEADERBOARD = 368;
        public const short TEXT_GUEST_NAME = 369;
        public const short TEXT_POPUP_UPDATE_REQUIRED = 370;
        public const short TEXT_HDR_UPDATE_REQUIRED = 371;
        public const short TEXT_POPUP_PURCHASES_DISABLED = 372;
        public const short TEXT_POPUP_NETWORK_DISABLED = 373;
        public const short TEXT_POPUP_TRIAL_CUSTOM_LEVELS = 374;
        public const short TEXT_POPUP_TRIAL_SUBMIT_SCORE = 375;
        public const short TEXT_POPUP_GAMESCOM_DEMO = 376;
        public const short TEXT_BUTTON_OPTIONS_RESET = 377;
        public const short TEXT_BUTTON_QUIT = 378;
        public const short TEXT_POPUP_RESET_OPTIONS = 379;
        public const short TEXT_UNKNOWN_ERROR = 380;
        public const short TEXT_POPUP_TRIAL_ACHIEVEMENT = 381;
        public const short TEXT_CONFIRM_EXIT_GAME = 382;
        public const short TEXT_CONFIRM_SWITCH_AUDIO_GAME = 383;
        public const short TEXT_SWITCH_AUDIO_GAME_TTL = 384;
        public const short TEXT_NO_CUSTOM_ZONES = 385;
        public const short TEXT_CREATED_DATE = 386;
        /// <summary>
        /// The two MAGNIFIER side entries come last, far from TEXT_OPTION_MAGNIFIER at 88. Their
        /// 388 is the highest value, so a table these constants index needs at least 389 entries. A
        /// new constant appended here would take 389, and its entry would go at that same position.
        /// </summary>
        public const short TEXT_OPTION_MAGNIFIER_LEFT = 387;
        public const short TEXT_OPTION_MAGNIFIER_RIGHT = 388;
    }
}
