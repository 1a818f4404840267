/*
 * Option lists for the background tool; ACTIVITY_LOG_SIZE chooses how many records
 * WriteActivityLogFile keeps.
 */
namespace pridaLia.iTSyncBG
{
	public enum UPDATE_FREQ
	{
		Minutes_5,
		Minutes_10,
		Minutes_15,
		Minutes_30,
		Hour_1,
		Hours_2,
		Hours_3
	}

	public enum ADD_FILE_SIZES
	{
		MB_0,
		MB_1,
		MB_2,
		MB_3,
		MB_4
	}

	public enum ACTIVITY_LOG_SIZE
	{
		NONE,
		LAST_10,
		LAST_25,
		LAST_50,
		LAST_100,
		UNLIMITED
	}
}
