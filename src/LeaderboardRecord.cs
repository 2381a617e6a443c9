/*
 * Plain data holders that ParseManager fills from server rows and passes to its callbacks. Lists
 * and the news and game strings start empty rather than null, while IDs stay null until a row
 * supplies them.
 */
using System.Collections.Generic;

public class LeaderboardRecord{
	public string FacebookID;
	/// <summary>
	/// Maps each requested score name to its value; a name missing on the server row is stored as
	/// 0.
	/// </summary>
	public Dictionary<string, float> scoreRecord = new Dictionary<string, float>();
}

public class NewsRecord{
	public System.DateTime StartDate;
	public System.DateTime ExpireDate;
	public string Pic = string.Empty;
	public string Link = string.Empty;
}

public class OurGamesRecord{
	public int Order;
	public string Title = string.Empty;
	public string Link = string.Empty;
	public string Pic = string.Empty;
}

public class ServerMessageRecord{
	
	public List<GiftRecord> giftSend = new List<GiftRecord>();
	public List<GiftRecord> giftGet = new List<GiftRecord>();
	public List<PokeRecord> pokeSend = new List<PokeRecord>();
	public List<PokeRecord> pokeGet = new List<PokeRecord>();
	
	public List<GiftRecord> giftReqSend = new List<GiftRecord>();
	public List<GiftRecord> giftReqGet = new List<GiftRecord>();
}

public class GiftRecord{
	public string sender;
	public string receiver;
	public int type;
}

public class PokeRecord{
	public string sender;
	public string receiver;
	public int content;
}
