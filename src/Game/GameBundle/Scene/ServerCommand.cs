namespace Game.GameBundle.Scene
{
	/// <summary>
	/// Numbering starts at 0 and is independent of PacketCommand. MAX (13) is the command count, so
	/// append before it.
	/// </summary>
	internal enum ServerCommand
	{
		CHANNEL_LIST,
		CHANNEL_JOIN,
		CHANNEL_LEAVE,

		// 케릭터 슬롯 갯수
		PLAYER_SLOT_AMOUNT,

		// 케릭터 리스팅 (= 로비화면 케릭터)
		PLAYER_LIST,

		LOAD_PLAYER_INFO,
		LOAD_PLAYER_LIST,
		UNLOCK_PLAYER_SLOT,
		LOAD_PLAYER_SLOT,

		LOAD_APPEARANCE_DEFAULTS,
		LOAD_APPEARANCE_COLOR,

		CREATE_PLAYER,
		DELETE_PLAYER,

		MAX
	};
}
