#pragma warning disable 1591


/// <summary>
/// The class has no access modifier, so it is internal, and it lies in the global namespace outside
/// ELVEVIO; it holds no instance members and only serves to group the constants by name.
/// </summary>
class pak
{
	/// <summary>
	/// The _cfg entries cover views, popups, a HUD and config names, with test forms such as
	/// ClearedViewTest and FailedViewTest kept as separate names beside their plain forms.
	/// </summary>
	public const uint PAK_ProjectSelectView_cfg = 2618492700;
	public const uint PAK_OptionsView_cfg = 2789716785;
	public const uint PAK_Level_Editor_cfg = 999864100;
	public const uint PAK_ClearedViewRatings_cfg = 46240301;
	public const uint PAK_EditorTestHud_cfg = 2050339714;
	public const uint PAK_Config1_cfg = 404756951;
	public const uint PAK_DownloadListView_cfg = 2876763895;
	public const uint PAK_GenericPopup_cfg = 4074154711;
	public const uint PAK_ClearedView_cfg = 2808489209;
	public const uint PAK_MainMenu_cfg = 4089217940;
	public const uint PAK_ChooseTemplateView_cfg = 1790501164;
	public const uint PAK_RecordsView_cfg = 4183807359;
	public const uint PAK_ClearedViewTest_cfg = 3845471503;
	public const uint PAK_OnlineLeaderboardView_cfg = 3102047695;
	public const uint PAK_ExitGameView_cfg = 3438186287;
	public const uint PAK_EditorSettingsView_cfg = 2057954341;
	public const uint PAK_EditorChooseBombs_cfg = 2699485505;
	public const uint PAK_PauseView_cfg = 3177347699;
	public const uint PAK_ReportConcernView_cfg = 1227718359;
	public const uint PAK_MyRecordsView_cfg = 3250346763;
	public const uint PAK_FailedView_cfg = 1245936642;
	public const uint PAK_UpsellPopup_cfg = 3432049397;
	public const uint PAK_ZoneNamePopup_cfg = 825878303;
	public const uint PAK_NotificationPopup_cfg = 3418113771;
	public const uint PAK_FailedViewTest_cfg = 4077938164;
	public const uint PAK_ZoneSelectorView_cfg = 307134314;
	public const uint PAK_AchievementsView_cfg = 4141912213;
	public const uint PAK_TipsView_cfg = 3988055967;
	public const uint PAK_AboutView_cfg = 2893015852;
	public const uint PAK_CheckRubbleView_cfg = 2212993801;
	/// <summary>
	/// The first five _dat entries carry two-letter names (de, fr, es, it, en); the five after them
	/// are the gamesprite, gameanimation, gamephysics, gameaudio and gameui entries.
	/// </summary>
	public const uint PAK_de_dat = 29141662;
	public const uint PAK_fr_dat = 2495392267;
	public const uint PAK_es_dat = 1455205065;
	public const uint PAK_it_dat = 1572645314;
	public const uint PAK_en_dat = 1270655700;
	public const uint PAK_gamesprite_dat = 1287756888;
	public const uint PAK_gameanimation_dat = 3578909927;
	public const uint PAK_gamephysics_dat = 568470778;
	public const uint PAK_gameaudio_dat = 1894606311;
	public const uint PAK_gameui_dat = 352857165;
	/// <summary>
	/// The only _flb entry in the table.
	/// </summary>
	public const uint PAK_font_flb = 304349909;
	/// <summary>
	/// The project _game entries are not sorted, so find one by its name, not by its place; C# also
	/// accepts two names holding the same value, so nothing here checks that values are unique.
	/// </summary>
	public const uint PAK_project_12_05_game = 2005428115;
	public const uint PAK_project_14_07_game = 4119357207;
	public const uint PAK_project_15_03_game = 4052248082;
	public const uint PAK_project_9_09_game = 3936494181;
	public const uint PAK_project_11_08_game = 982017245;
	public const uint PAK_project_15_08_game = 982017241;
	public const uint PAK_project_13_08_game = 982017247;
	public const uint PAK_project_10_05_game = 2005428113;
	public const uint PAK_project_14_02_game = 2961729106;
	public const uint PAK_project_12_06_game = 3028838224;
	public const uint PAK_project_10_09_game = 2072536221;
	public const uint PAK_project_13_02_game = 2961729109;
	public const uint PAK_project_13_06_game = 3028838225;
	public const uint PAK_project_13_07_game = 4119357200;
	public const uint PAK_project_13_09_game = 2072536222;
	public const uint PAK_project_9_04_game = 2812420392;
	public const uint PAK_project_12_04_game = 914909138;
	public const uint PAK_project_12_09_game = 2072536223;
	public const uint PAK_project_13_01_game = 1938318998;
	public const uint PAK_project_13_10_game = 864581334;
	public const uint PAK_project_2_06_game = 631382433;
	public const uint PAK_project_7_06_game = 631382436;
	public const uint PAK_project_12_10_game = 864581335;
	public const uint PAK_project_15_05_game = 2005428116;
	public const uint PAK_project_13_04_game = 914909139;
	public const uint PAK_project_11_03_game = 4052248086;
	public const uint PAK_project_7_09_game = 3936494187;
	public const uint PAK_project_12_02_game = 2961729108;
	public const uint PAK_project_4_05_game = 3869385060;
	public const uint PAK_project_15_02_game = 2961729107;
	public const uint PAK_project_14_05_game = 2005428117;
	public const uint PAK_project_14_03_game = 4052248083;
	public const uint PAK_project_13_03_game = 4052248084;
	public const uint PAK_project_15_09_game = 2072536216;
	public const uint PAK_project_11_05_game = 2005428112;
	public const uint PAK_project_9_10_game = 2728538157;
	public const uint PAK_project_7_01_game = 3802275939;
	public const uint PAK_project_10_01_game = 1938318997;
	public const uint PAK_project_12_01_game = 1938318999;
	public const uint PAK_project_15_04_game = 914909141;
	public const uint PAK_project_12_08_game = 982017246;
	public const uint PAK_project_15_10_game = 864581328;
	public const uint PAK_project_9_06_game = 631382442;
	public const uint PAK_project_8_06_game = 631382443;
	public const uint PAK_project_14_01_game = 1938318993;
	public const uint PAK_project_13_05_game = 2005428114;
	public const uint PAK_project_3_05_game = 3869385059;
	public const uint PAK_project_4_09_game = 3936494184;
	public const uint PAK_project_7_10_game = 2728538147;
	public const uint PAK_project_12_03_game = 4052248085;
	public const uint PAK_project_7_05_game = 3869385063;
	public const uint PAK_project_8_03_game = 1621237998;
	public const uint PAK_project_10_06_game = 3028838226;
	public const uint PAK_project_11_06_game = 3028838227;
	public const uint PAK_project_11_01_game = 1938318996;
	public const uint PAK_project_6_05_game = 3869385062;
	public const uint PAK_project_9_07_game = 1688347115;
	public const uint PAK_project_11_09_game = 2072536220;
	public const uint PAK_project_15_07_game = 4119357206;
	public const uint PAK_project_3_03_game = 1621237989;
	public const uint PAK_project_5_09_game = 3936494185;
	public const uint PAK_project_14_06_game = 3028838230;
	public const uint PAK_project_10_04_game = 914909136;
	public const uint PAK_project_3_09_game = 3936494191;
	public const uint PAK_project_10_02_game = 2961729110;
	public const uint PAK_project_11_10_game = 864581332;
	public const uint PAK_project_12_07_game = 4119357201;
	public const uint PAK_project_11_04_game = 914909137;
	public const uint PAK_project_10_03_game = 4052248087;
	public const uint PAK_project_7_08_game = 2879529514;
	public const uint PAK_project_6_06_game = 631382437;
	public const uint PAK_project_10_10_game = 864581333;
	public const uint PAK_project_2_09_game = 3936494190;
	public const uint PAK_project_8_04_game = 2812420393;
	public const uint PAK_project_9_02_game = 564273326;
	public const uint PAK_project_7_02_game = 564273312;
	public const uint PAK_project_4_06_game = 631382439;
	public const uint PAK_project_8_08_game = 2879529509;
	public const uint PAK_project_6_03_game = 1621237984;
	public const uint PAK_project_8_02_game = 564273327;
	public const uint PAK_project_5_06_game = 631382438;
	public const uint PAK_project_14_08_game = 982017240;
	public const uint PAK_project_4_01_game = 3802275936;
	public const uint PAK_project_5_05_game = 3869385061;
	public const uint PAK_project_7_04_game = 2812420390;
	public const uint PAK_project_2_04_game = 2812420387;
	public const uint PAK_project_3_10_game = 2728538151;
	public const uint PAK_project_8_07_game = 1688347114;
	public const uint PAK_project_15_06_game = 3028838231;
	public const uint PAK_project_9_01_game = 3802275949;
	public const uint PAK_project_6_09_game = 3936494186;
	public const uint PAK_project_14_04_game = 914909140;
	public const uint PAK_project_1_07_game = 1688347107;
	public const uint PAK_project_5_07_game = 1688347111;
	public const uint PAK_project_9_08_game = 2879529508;
	public const uint PAK_project_3_07_game = 1688347105;
	public const uint PAK_project_4_02_game = 564273315;
	public const uint PAK_project_7_03_game = 1621237985;
	public const uint PAK_project_2_10_game = 2728538150;
	public const uint PAK_project_8_09_game = 3936494180;
	public const uint PAK_project_5_01_game = 3802275937;
	public const uint PAK_project_4_08_game = 2879529513;
	public const uint PAK_project_9_05_game = 3869385065;
	public const uint PAK_project_7_07_game = 1688347109;
	public const uint PAK_project_8_01_game = 3802275948;
	public const uint PAK_project_5_08_game = 2879529512;
	public const uint PAK_project_6_07_game = 1688347108;
	public const uint PAK_project_3_06_game = 631382432;
	public const uint PAK_project_15_01_game = 1938318992;
	public const uint PAK_project_2_08_game = 2879529519;
	public const uint PAK_project_11_02_game = 2961729111;
	public const uint PAK_project_3_04_game = 2812420386;
	public const uint PAK_project_8_10_game = 2728538156;
	public const uint PAK_project_6_10_game = 2728538146;
	public const uint PAK_project_9_03_game = 1621237999;
	public const uint PAK_project_4_10_game = 2728538144;
	public const uint PAK_project_2_01_game = 3802275942;
	public const uint PAK_project_1_08_game = 2879529516;
	public const uint PAK_project_5_10_game = 2728538145;
	public const uint PAK_project_10_07_game = 4119357203;
	public const uint PAK_project_14_09_game = 2072536217;
	public const uint PAK_project_1_05_game = 3869385057;
	public const uint PAK_project_8_05_game = 3869385064;
	public const uint PAK_project_1_06_game = 631382434;
	public const uint PAK_project_1_09_game = 3936494189;
	public const uint PAK_project_1_04_game = 2812420384;
	public const uint PAK_project_3_08_game = 2879529518;
	public const uint PAK_project_14_10_game = 864581329;
	public const uint PAK_project_11_07_game = 4119357202;
	public const uint PAK_project_6_04_game = 2812420391;
	public const uint PAK_project_4_04_game = 2812420389;
	public const uint PAK_project_2_03_game = 1621237988;
	public const uint PAK_project_5_03_game = 1621237987;
	public const uint PAK_project_5_04_game = 2812420388;
	public const uint PAK_project_6_02_game = 564273313;
	public const uint PAK_project_10_08_game = 982017244;
	public const uint PAK_project_3_02_game = 564273316;
	public const uint PAK_project_5_02_game = 564273314;
	public const uint PAK_project_6_08_game = 2879529515;
	public const uint PAK_project_2_07_game = 1688347104;
	public const uint PAK_project_2_02_game = 564273317;
	public const uint PAK_project_1_10_game = 2728538149;
	public const uint PAK_project_3_01_game = 3802275943;
	public const uint PAK_project_1_02_game = 564273318;
	public const uint PAK_project_6_01_game = 3802275938;
	public const uint PAK_project_1_03_game = 1621237991;
	public const uint PAK_project_1_01_game = 3802275941;
	public const uint PAK_project_4_07_game = 1688347110;
	public const uint PAK_project_4_03_game = 1621237986;
	public const uint PAK_project_2_05_game = 3869385058;
	/// <summary>
	/// project_16_01 is the only entry in the 16 series, both here and in the _phys run.
	/// </summary>
	public const uint PAK_project_16_01_game = 1938318995;
	/// <summary>
	/// The menu has a single _game entry, apart from the numbered projects and the templates.
	/// </summary>
	public const uint PAK_menu_game = 1342756531;
	/// <summary>
	/// Not every template letter has every number: i and n have only _2, l and m have _2 and _3, a,
	/// b, j and k have _1 to _3, and c to h have _1 and _2.
	/// </summary>
	public const uint PAK_template_a_1_game = 1963606688;
	public const uint PAK_template_a_2_game = 3054125667;
	public const uint PAK_template_a_3_game = 4144644642;
	public const uint PAK_template_b_1_game = 3053875811;
	public const uint PAK_template_b_2_game = 1963356832;
	public const uint PAK_template_b_3_game = 872837857;
	public const uint PAK_template_c_1_game = 4144128546;
	public const uint PAK_template_c_2_game = 872571617;
	public const uint PAK_template_d_1_game = 807277541;
	public const uint PAK_template_d_2_game = 4078834470;
	public const uint PAK_template_e_1_game = 1897530276;
	public const uint PAK_template_e_2_game = 2988049255;
	public const uint PAK_template_f_1_game = 2987799399;
	public const uint PAK_template_f_2_game = 1897280420;
	public const uint PAK_template_g_1_game = 4078052134;
	public const uint PAK_template_g_2_game = 806495205;
	public const uint PAK_template_h_1_game = 1009701097;
	public const uint PAK_template_h_2_game = 4281258026;
	public const uint PAK_template_i_2_game = 3190472811;
	public const uint PAK_template_j_1_game = 3190222955;
	public const uint PAK_template_j_2_game = 2099703976;
	public const uint PAK_template_j_3_game = 1009185001;
	public const uint PAK_template_k_1_game = 4280475690;
	public const uint PAK_template_k_2_game = 1008918761;
	public const uint PAK_template_k_3_game = 2099437736;
	public const uint PAK_template_l_2_game = 4215181614;
	public const uint PAK_template_l_3_game = 3124662639;
	public const uint PAK_template_m_2_game = 3124396399;
	public const uint PAK_template_m_3_game = 4214915374;
	public const uint PAK_template_n_2_game = 2033627564;
	/// <summary>
	/// The _phys run mixes projects and templates in no sorted order; a _game name and its _phys
	/// name are separate constants, each looked up by its own name, and the template names here
	/// match the template set in the _game run.
	/// </summary>
	public const uint PAK_project_13_05_phys = 2010482510;
	public const uint PAK_project_14_05_phys = 2010482505;
	public const uint PAK_project_11_09_phys = 2077590592;
	public const uint PAK_project_15_10_phys = 869635596;
	public const uint PAK_project_15_03_phys = 4057302734;
	public const uint PAK_project_12_01_phys = 1943373387;
	public const uint PAK_project_11_02_phys = 2966783627;
	public const uint PAK_project_11_08_phys = 987071489;
	public const uint PAK_project_6_06_phys = 637518201;
	public const uint PAK_project_6_10_phys = 2734674174;
	public const uint PAK_project_8_05_phys = 3875520948;
	public const uint PAK_project_14_10_phys = 869635597;
	public const uint PAK_project_13_08_phys = 987071491;
	public const uint PAK_project_7_09_phys = 3942630071;
	public const uint PAK_project_13_06_phys = 3033892749;
	public const uint PAK_project_9_09_phys = 3942630073;
	public const uint PAK_project_11_04_phys = 919963405;
	public const uint PAK_project_8_01_phys = 3808411824;
	public const uint PAK_project_8_09_phys = 3942630072;
	public const uint PAK_template_i_2_phys = 3195478199;
	public const uint PAK_project_6_03_phys = 1627373628;
	public const uint PAK_project_11_03_phys = 4057302730;
	public const uint PAK_project_12_06_phys = 3033892748;
	public const uint PAK_project_12_07_phys = 4124411853;
	public const uint PAK_project_6_08_phys = 2885665527;
	public const uint PAK_project_4_04_phys = 2818556409;
	public const uint PAK_project_15_08_phys = 987071493;
	public const uint PAK_project_10_06_phys = 3033892750;
	public const uint PAK_template_l_3_phys = 3127079347;
	public const uint PAK_project_15_07_phys = 4124411850;
	public const uint PAK_project_8_06_phys = 637518199;
	public const uint PAK_project_13_04_phys = 919963407;
	public const uint PAK_template_l_2_phys = 4217598450;
	public const uint PAK_project_12_03_phys = 4057302729;
	public const uint PAK_project_7_07_phys = 1694482745;
	public const uint PAK_project_9_08_phys = 2885665528;
	public const uint PAK_project_4_05_phys = 3875520952;
	public const uint PAK_project_14_01_phys = 1943373389;
	public const uint PAK_project_7_10_phys = 2734674175;
	public const uint PAK_project_10_04_phys = 919963404;
	public const uint PAK_project_2_04_phys = 2818556415;
	public const uint PAK_template_h_2_phys = 4285739254;
	public const uint PAK_project_13_10_phys = 869635594;
	public const uint PAK_project_8_03_phys = 1627373618;
	public const uint PAK_template_n_2_phys = 2037076336;
	public const uint PAK_template_h_1_phys = 1014181941;
	public const uint PAK_project_9_10_phys = 2734674161;
	public const uint PAK_project_11_01_phys = 1943373384;
	public const uint PAK_project_14_02_phys = 2966783630;
	public const uint PAK_project_10_10_phys = 869635593;
	public const uint PAK_project_9_05_phys = 3875520949;
	public const uint PAK_project_10_08_phys = 987071488;
	public const uint PAK_project_13_01_phys = 1943373386;
	public const uint PAK_project_5_06_phys = 637518202;
	public const uint PAK_project_8_07_phys = 1694482742;
	public const uint PAK_project_3_09_phys = 3942630067;
	public const uint PAK_project_11_05_phys = 2010482508;
	public const uint PAK_project_10_05_phys = 2010482509;
	public const uint PAK_project_12_09_phys = 2077590595;
	public const uint PAK_project_15_02_phys = 2966783631;
	public const uint PAK_template_m_3_phys = 4217856498;
	public const uint PAK_template_m_2_phys = 3127337395;
	public const uint PAK_project_14_07_phys = 4124411851;
	public const uint PAK_project_3_06_phys = 637518204;
	public const uint PAK_template_c_2_phys = 878674493;
	public const uint PAK_project_4_06_phys = 637518203;
	public const uint PAK_project_4_09_phys = 3942630068;
	public const uint PAK_project_4_10_phys = 2734674172;
	public const uint PAK_template_k_3_phys = 2105475188;
	public const uint PAK_project_3_03_phys = 1627373625;
	public const uint PAK_template_c_1_phys = 4150231806;
	public const uint PAK_project_4_03_phys = 1627373630;
	public const uint PAK_template_k_2_phys = 1014956085;
	public const uint PAK_project_8_08_phys = 2885665529;
	public const uint PAK_template_b_2_phys = 1968935548;
	public const uint PAK_project_12_08_phys = 987071490;
	public const uint PAK_project_11_10_phys = 869635592;
	public const uint PAK_project_8_10_phys = 2734674160;
	public const uint PAK_template_k_1_phys = 4286513398;
	public const uint PAK_project_13_02_phys = 2966783625;
	public const uint PAK_template_b_3_phys = 878416445;
	public const uint PAK_project_7_08_phys = 2885665526;
	public const uint PAK_project_5_09_phys = 3942630069;
	public const uint PAK_project_15_09_phys = 2077590596;
	public const uint PAK_template_b_1_phys = 3059454655;
	public const uint PAK_project_14_06_phys = 3033892746;
	public const uint PAK_project_9_06_phys = 637518198;
	public const uint PAK_project_14_03_phys = 4057302735;
	public const uint PAK_project_5_03_phys = 1627373631;
	public const uint PAK_project_6_01_phys = 3808411838;
	public const uint PAK_project_15_04_phys = 919963401;
	public const uint PAK_project_2_10_phys = 2734674170;
	public const uint PAK_project_1_10_phys = 2734674169;
	public const uint PAK_project_14_09_phys = 2077590597;
	public const uint PAK_project_3_01_phys = 3808411835;
	public const uint PAK_project_6_02_phys = 570409085;
	public const uint PAK_template_g_1_phys = 4082091002;
	public const uint PAK_template_g_2_phys = 810533689;
	public const uint PAK_template_j_2_phys = 2105217140;
	public const uint PAK_template_j_3_phys = 1014698037;
	public const uint PAK_template_j_1_phys = 3195736247;
	public const uint PAK_project_2_03_phys = 1627373624;
	public const uint PAK_template_f_2_phys = 1900794744;
	public const uint PAK_project_1_07_phys = 1694482751;
	public const uint PAK_project_12_02_phys = 2966783624;
	public const uint PAK_template_f_1_phys = 2991313851;
	public const uint PAK_template_e_1_phys = 1900536696;
	public const uint PAK_template_e_2_phys = 2991055803;
	public const uint PAK_project_6_05_phys = 3875520954;
	public const uint PAK_project_9_04_phys = 2818556404;
	public const uint PAK_project_3_05_phys = 3875520959;
	public const uint PAK_project_9_07_phys = 1694482743;
	public const uint PAK_project_8_02_phys = 570409075;
	public const uint PAK_project_3_08_phys = 2885665522;
	public const uint PAK_project_10_09_phys = 2077590593;
	public const uint PAK_project_7_01_phys = 3808411839;
	public const uint PAK_project_12_05_phys = 2010482511;
	public const uint PAK_project_15_05_phys = 2010482504;
	public const uint PAK_template_d_1_phys = 809759545;
	public const uint PAK_template_d_2_phys = 4081316858;
	public const uint PAK_project_15_01_phys = 1943373388;
	public const uint PAK_project_2_05_phys = 3875520958;
	public const uint PAK_template_a_1_phys = 1968677500;
	public const uint PAK_template_a_2_phys = 3059196607;
	public const uint PAK_template_a_3_phys = 4149715710;
	public const uint PAK_project_13_03_phys = 4057302728;
	public const uint PAK_project_4_08_phys = 2885665525;
	public const uint PAK_project_10_01_phys = 1943373385;
	public const uint PAK_project_3_02_phys = 570409080;
	public const uint PAK_project_6_04_phys = 2818556411;
	public const uint PAK_project_9_03_phys = 1627373619;
	public const uint PAK_project_7_05_phys = 3875520955;
	public const uint PAK_project_11_07_phys = 4124411854;
	public const uint PAK_project_3_07_phys = 1694482749;
	public const uint PAK_project_6_09_phys = 3942630070;
	public const uint PAK_project_14_04_phys = 919963400;
	public const uint PAK_project_7_03_phys = 1627373629;
	public const uint PAK_project_12_10_phys = 869635595;
	public const uint PAK_project_2_02_phys = 570409081;
	public const uint PAK_project_8_04_phys = 2818556405;
	public const uint PAK_project_15_06_phys = 3033892747;
	public const uint PAK_project_13_07_phys = 4124411852;
	public const uint PAK_project_12_04_phys = 919963406;
	public const uint PAK_project_7_06_phys = 637518200;
	public const uint PAK_project_2_08_phys = 2885665523;
	public const uint PAK_project_4_02_phys = 570409087;
	public const uint PAK_project_10_02_phys = 2966783626;
	public const uint PAK_project_3_10_phys = 2734674171;
	public const uint PAK_project_3_04_phys = 2818556414;
	public const uint PAK_project_7_04_phys = 2818556410;
	public const uint PAK_project_13_09_phys = 2077590594;
	public const uint PAK_project_5_01_phys = 3808411837;
	public const uint PAK_project_2_06_phys = 637518205;
	public const uint PAK_project_14_08_phys = 987071492;
	public const uint PAK_project_10_03_phys = 4057302731;
	public const uint PAK_project_5_02_phys = 570409086;
	public const uint PAK_project_4_07_phys = 1694482746;
	public const uint PAK_project_5_05_phys = 3875520953;
	public const uint PAK_project_1_09_phys = 3942630065;
	public const uint PAK_project_5_07_phys = 1694482747;
	public const uint PAK_project_7_02_phys = 570409084;
	public const uint PAK_project_10_07_phys = 4124411855;
	public const uint PAK_project_1_04_phys = 2818556412;
	public const uint PAK_project_6_07_phys = 1694482744;
	public const uint PAK_project_11_06_phys = 3033892751;
	public const uint PAK_project_9_01_phys = 3808411825;
	public const uint PAK_project_5_08_phys = 2885665524;
	public const uint PAK_project_5_04_phys = 2818556408;
	public const uint PAK_project_1_01_phys = 3808411833;
	public const uint PAK_project_2_07_phys = 1694482748;
	public const uint PAK_project_1_08_phys = 2885665520;
	public const uint PAK_project_2_09_phys = 3942630066;
	public const uint PAK_project_1_02_phys = 570409082;
	public const uint PAK_project_1_06_phys = 637518206;
	public const uint PAK_project_5_10_phys = 2734674173;
	public const uint PAK_project_4_01_phys = 3808411836;
	public const uint PAK_project_1_05_phys = 3875520957;
	public const uint PAK_project_9_02_phys = 570409074;
	public const uint PAK_project_1_03_phys = 1627373627;
	public const uint PAK_project_2_01_phys = 3808411834;
	/// <summary>
	/// The menu and project_16_01 close the _phys run, each matching an entry of the same name in
	/// the _game run.
	/// </summary>
	public const uint PAK_menu_phys = 1347761775;
	public const uint PAK_project_16_01_phys = 1943373391;
	/// <summary>
	/// The _png entries are the 42 names sprite0 through sprite41, none missing, listed out of
	/// numeric order.
	/// </summary>
	public const uint PAK_sprite19_png = 1503707478;
	public const uint PAK_sprite0_png = 1226772334;
	public const uint PAK_sprite17_png = 1470153048;
	public const uint PAK_sprite1_png = 1209995119;
	public const uint PAK_sprite24_png = 2543894936;
	public const uint PAK_sprite8_png = 1092554598;
	public const uint PAK_sprite4_png = 1293881194;
	public const uint PAK_sprite2_png = 1260326764;
	public const uint PAK_sprite3_png = 1243549549;
	public const uint PAK_sprite18_png = 1486930263;
	public const uint PAK_sprite7_png = 1310658409;
	public const uint PAK_sprite10_png = 1352712543;
	public const uint PAK_sprite33_png = 3516973534;
	public const uint PAK_sprite29_png = 2594226581;
	public const uint PAK_sprite23_png = 2426454431;
	public const uint PAK_sprite6_png = 1327435624;
	public const uint PAK_sprite34_png = 3600859609;
	public const uint PAK_sprite9_png = 1075777383;
	public const uint PAK_sprite26_png = 2510340506;
	public const uint PAK_sprite31_png = 3550527964;
	public const uint PAK_sprite39_png = 3684745684;
	public const uint PAK_sprite11_png = 1369489758;
	public const uint PAK_sprite30_png = 3533750749;
	public const uint PAK_sprite38_png = 3667968469;
	public const uint PAK_sprite40_png = 362856474;
	public const uint PAK_sprite41_png = 346079259;
	public const uint PAK_sprite36_png = 3567305179;
	public const uint PAK_sprite16_png = 1453375833;
	public const uint PAK_sprite25_png = 2527117721;
	public const uint PAK_sprite27_png = 2493563291;
	public const uint PAK_sprite5_png = 1277103979;
	public const uint PAK_sprite37_png = 3584082394;
	public const uint PAK_sprite20_png = 2476786076;
	public const uint PAK_sprite22_png = 2443231646;
	public const uint PAK_sprite28_png = 2611003796;
	public const uint PAK_sprite21_png = 2460008861;
	public const uint PAK_sprite35_png = 3617636824;
	public const uint PAK_sprite32_png = 3500196319;
	public const uint PAK_sprite15_png = 1436598618;
	public const uint PAK_sprite13_png = 1403044188;
	public const uint PAK_sprite12_png = 1386266973;
	/// <summary>
	/// Nothing in this class lists or counts the entries, so a new sprite only needs its own const
	/// with a new name.
	/// </summary>
	public const uint PAK_sprite14_png = 1419821403;
}
