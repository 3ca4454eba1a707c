/*
 * Holds a player's ticket state from network data and looks up its static definition on demand.
 * Info is cached after the first lookup. Price and limit checks combine buy_count with the
 * definition's buy tiers.
 */
using UnityEngine;

public class unitTicket
{
	baseTicket _info;

	public int ticket_id;
	public int ticket_count;
	public int buy_count;
	public string cd_finish;
	public string last_time;

	public baseTicket Info
	{
		// When game data has no such ticket, an empty baseTicket is cached, so Info is never null.
		get { return _info ?? (_info = ManagerData.GameData.GetTicket(this.ticket_id) ?? new baseTicket()); }
	}

	public int ID
	{
		get { return this.ticket_id; }
		set 
		{
			this.ticket_id = value;
			// Clears the cache so the next Info read looks up the new id.
			_info = null;
		}
	}

	public int Count
	{
		get { return this.ticket_count; }
		set { this.ticket_count = value; }
	}

	public void SetData(ZalviMex.NetworkData.TicketData inData)
	{
		this.ID = inData.ticket_id;
		this.ticket_count = inData.ticket_count;
		this.buy_count = inData.buy_count;
		this.cd_finish = inData.cd_finish;
		this.last_time = inData.last_time;
	}

	public int DataId { get { return Info.Id; } }

	public string Name { get { return Info.Name; } }

	public string Description { get { return Info.Description; } }

	public string IconId { get { return Info.IconId; } }

	public string PriceName { get { return Info.PriceName; } }

	public int NowPrice { 
		get 
		{
			if (!Info.CanBuy)
				return 0;

			var tableCount = 0;
			// Prices the next purchase, keeping the last tier reached. For example, tiers
			// (1,10),(3,20),(5,50) with buy_count 2 test purchase 3 and give 20. No tier reached
			// gives 0.
			var nowBuyCount = buy_count + 1;
			for(int i = 0; i < Info.BuyTable.Count; ++i)
			{
				if(nowBuyCount >= Info.BuyTable[i].Count )
				{
					tableCount = Info.BuyTable[i].Price;
				}
				else
				{
					break;
				}
			}
			return tableCount; 
		} 
	}

	public bool IsOverBuyLimit 
	{
		get
		{
			if (!Info.CanBuy)	// cannot be bought 
				return true; 

			if (Info.BuyLimit == false)
				return false;

			// The limit is the largest tier Count; with tiers up to Count 5, buying stops once
			// buy_count reaches 5.
			var max = 0;
			for(int i = 0; i < Info.BuyTable.Count; ++i)
			{
				if(max < Info.BuyTable[i].Count)
				{
					max = Info.BuyTable[i].Count;
				}
			}

			return buy_count >= max;
		}
	}
}
