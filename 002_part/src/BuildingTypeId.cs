/// <summary>
/// Gives buildings, obstacles, modifiers, level objects and eggs fixed integer codes grouped in
/// numeric blocks: houses and main buildings from 1001, special buildings from 1031, stone and gold
/// extractors from 1500, modifiers from 2001, and other kinds in higher thousands. Every member has
/// an explicit value, so listing order sets no number; Fire_Camp is 7888 although it is listed
/// before the 4000 block. None is 0, which makes it the value of an unset field of this type.
/// </summary>
public enum BuildingTypeID
{
	None						= 0,

    //	Level Buildings
    House01_State1 = 1001,
    House01_State2 = 1002,
    House01_State3 = 1003,
    House01_State4 = 1004,
    /// <summary>
    /// Houses 01 to 03 have four consecutive states each: HouseNN_StateK is 1001 + 4*(NN-1) +
    /// (K-1), so House03_State4 = 1001 + 8 + 3 = 1012.
    /// </summary>
    House02_State1 = 1005,
    House02_State2 = 1006,
    House02_State3 = 1007,
    House02_State4 = 1008,
    House03_State1 = 1009,
    House03_State2 = 1010,
    House03_State3 = 1011,
    House03_State4 = 1012,
    House04_State1 = 10013,
    House04_State2 = 10014,
    House04_State3 = 10015,
    House04_State4 = 10016,

    //	Main Buildings
    MainBuilding = 1013,
	BuildSite = 1014,
	Quarry = 1015,
	Market = 1016,
    Bank = 1020,

	//	Other
	Embelish_Site = 1021,
	/// <summary>
	/// Embelish_Site is 1021 and the six numbered Embelish variants follow it as 1022 to 1027.
	/// </summary>
	Embelish01 = 1022,
	Embelish02 = 1023,
	Embelish03 = 1024,
	Embelish04 = 1025,
	Embelish05 = 1026,
	Embelish06 = 1027,
	Bridge_Repaired = 1028,
	Beartrap_Uncovered = 1029,
	Rock_Obstacle = 1030,
	
	/// <summary>
	/// Eleven special buildings with seven states each fill 1031 to 1107:
	/// special_buildingsNN_stateK is 1031 + 7*(NN-1) + (K-1), so special_buildings03_state2 = 1031
	/// + 14 + 1 = 1046.
	/// </summary>
	special_buildings01_state1 = 1031,
	special_buildings01_state2 = 1032,
	special_buildings01_state3 = 1033,
	special_buildings01_state4 = 1034,
	special_buildings01_state5 = 1035,
	special_buildings01_state6 = 1036,
	special_buildings01_state7 = 1037,
	
	special_buildings02_state1 = 1038,
	special_buildings02_state2 = 1039,
	special_buildings02_state3 = 1040,
	special_buildings02_state4 = 1041,
	special_buildings02_state5 = 1042,
	special_buildings02_state6 = 1043,
	special_buildings02_state7 = 1044,
	
	special_buildings03_state1 = 1045,
	special_buildings03_state2 = 1046,
	special_buildings03_state3 = 1047,
	special_buildings03_state4 = 1048,
	special_buildings03_state5 = 1049,
	special_buildings03_state6 = 1050,
	special_buildings03_state7 = 1051,
	
	special_buildings04_state1 = 1052,
	special_buildings04_state2 = 1053,
	special_buildings04_state3 = 1054,
	special_buildings04_state4 = 1055,
	special_buildings04_state5 = 1056,
	special_buildings04_state6 = 1057,
	special_buildings04_state7 = 1058,
	
	special_buildings05_state1 = 1059,
	special_buildings05_state2 = 1060,
	special_buildings05_state3 = 1061,
	special_buildings05_state4 = 1062,
	special_buildings05_state5 = 1063,
	special_buildings05_state6 = 1064,
	special_buildings05_state7 = 1065,
	
	special_buildings06_state1 = 1066,
	special_buildings06_state2 = 1067,
	special_buildings06_state3 = 1068,
	special_buildings06_state4 = 1069,
	special_buildings06_state5 = 1070,
	special_buildings06_state6 = 1071,
	special_buildings06_state7 = 1072,
	
	special_buildings07_state1 = 1073,
	special_buildings07_state2 = 1074,
	special_buildings07_state3 = 1075,
	special_buildings07_state4 = 1076,
	special_buildings07_state5 = 1077,
	special_buildings07_state6 = 1078,
	special_buildings07_state7 = 1079,

    special_buildings08_state1 = 1080,
    special_buildings08_state2 = 1081,
    special_buildings08_state3 = 1082,
    special_buildings08_state4 = 1083,
    special_buildings08_state5 = 1084,
    special_buildings08_state6 = 1085,
    special_buildings08_state7 = 1086,

    special_buildings09_state1 = 1087,
    special_buildings09_state2 = 1088,
    special_buildings09_state3 = 1089,
    special_buildings09_state4 = 1090,
    special_buildings09_state5 = 1091,
    special_buildings09_state6 = 1092,
    special_buildings09_state7 = 1093,

    special_buildings10_state1 = 1094,
    special_buildings10_state2 = 1095,
    special_buildings10_state3 = 1096,
    special_buildings10_state4 = 1097,
    special_buildings10_state5 = 1098,
    special_buildings10_state6 = 1099,
    special_buildings10_state7 = 1100,

    special_buildings11_state1 = 1101,
    special_buildings11_state2 = 1102,
    special_buildings11_state3 = 1103,
    special_buildings11_state4 = 1104,
    special_buildings11_state5 = 1105,
    special_buildings11_state6 = 1106,
    special_buildings11_state7 = 1107,

    /// <summary>
    /// One past the last special building state (1107), so the special block runs from 1031
    /// inclusive up to this value exclusive.
    /// </summary>
    special_building_max = 1108,

    // --> Island 3
    stone_extractor01_state1 = 1500,
    stone_extractor01_state2 = 1501,

    /// <summary>
    /// Stone extractors 01 to 15 have two states each: stone_extractorNN_stateK is 1500 + 2*(NN-1)
    /// + (K-1), so stone_extractor05_state2 = 1500 + 8 + 1 = 1509, and the block ends at 1529.
    /// </summary>
    stone_extractor02_state1 = 1502,
    stone_extractor02_state2 = 1503,

    stone_extractor03_state1 = 1504,
    stone_extractor03_state2 = 1505,

    stone_extractor04_state1 = 1506,
    stone_extractor04_state2 = 1507,

    stone_extractor05_state1 = 1508,
    stone_extractor05_state2 = 1509,

    stone_extractor06_state1 = 1510,
    stone_extractor06_state2 = 1511,

    stone_extractor07_state1 = 1512,
    stone_extractor07_state2 = 1513,

    stone_extractor08_state1 = 1514,
    stone_extractor08_state2 = 1515,

    stone_extractor09_state1 = 1516,
    stone_extractor09_state2 = 1517,

    stone_extractor10_state1 = 1518,
    stone_extractor10_state2 = 1519,

    stone_extractor11_state1 = 1520,
    stone_extractor11_state2 = 1521,

    stone_extractor12_state1 = 1522,
    stone_extractor12_state2 = 1523,

    stone_extractor13_state1 = 1524,
    stone_extractor13_state2 = 1525,

    stone_extractor14_state1 = 1526,
    stone_extractor14_state2 = 1527,

    stone_extractor15_state1 = 1528,
    stone_extractor15_state2 = 1529,

	// --> Island 5
    gold_extractor01_state1 = 1530,
    gold_extractor01_state2 = 1531,

    /// <summary>
    /// Gold extractors continue straight after the stone ones with the same two-state layout from
    /// 1530, so gold_extractor15_state2 = 1530 + 28 + 1 = 1559.
    /// </summary>
    gold_extractor02_state1 = 1532,
    gold_extractor02_state2 = 1533,

	gold_extractor03_state1 = 1534,
    gold_extractor03_state2 = 1535,

	gold_extractor04_state1 = 1536,
    gold_extractor04_state2 = 1537,

	gold_extractor05_state1 = 1538,
    gold_extractor05_state2 = 1539,

	gold_extractor06_state1 = 1540,
    gold_extractor06_state2 = 1541,

	gold_extractor07_state1 = 1542,
    gold_extractor07_state2 = 1543,

	gold_extractor08_state1 = 1544,
    gold_extractor08_state2 = 1545,

	gold_extractor09_state1 = 1546,
    gold_extractor09_state2 = 1547,

	gold_extractor10_state1 = 1548,
    gold_extractor10_state2 = 1549,

	gold_extractor11_state1 = 1550,
    gold_extractor11_state2 = 1551,

	gold_extractor12_state1 = 1552,
    gold_extractor12_state2 = 1553,

	gold_extractor13_state1 = 1554,
    gold_extractor13_state2 = 1555,

	gold_extractor14_state1 = 1556,
    gold_extractor14_state2 = 1557,

	gold_extractor15_state1 = 1558,
    gold_extractor15_state2 = 1559,
    //	Modifiers
    Beartrap = 2001,
	Treasure = 2002,
	Treasure_Uncovered = 2003,
	Treasure_Hidden = 2004,
	Treasure_Hidden_Uncovered = 2005,
	Treasure_Water_Close = 2007,
	Treasure_Water_Open = 2008,
	
	//	Level Objects
	Object_Building = 2501,
	Object_Building_Collected = 2502,

	//	Nomad
	Nomad_Obstacle = 3001,
	Dealer_Obstacle = 3002,
	
	//	Fire
	Fire_Camp = 7888,
	
	//	Thief
	Thief_Hideout_Urn = 4001,
	Thief_Hideout_Monolith = 4002,
	Thief_Hideout_Underwater = 4003,

	Port_Deco = 5001,

	// Island 2
	Bridge_Obstacle = 6001, 

	// Island 3
	Crocodile_Obstacle = 7001,

    Port = 8001,

    /// <summary>
    /// These egg members share names with ResourceType (7 to 10) and partly with EggType (0 to 3)
    /// but not their numbers, and here FastEgg precedes SlowEgg while ResourceType puts SlowEgg
    /// first, so converting between these enums needs an explicit mapping rather than a cast.
    /// </summary>
    FoodEgg = 9001,
    StoneEgg = 9002,
    FastEgg = 9003,
    SlowEgg = 9004
}
