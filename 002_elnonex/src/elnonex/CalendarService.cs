using System;
using System.Collections.Generic;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX
{
	/// <summary>
	/// The monthly check-in calendar: the rewards of each check-in day (calendar_MM_yyyy in app
	/// data) and the player's check-ins this month, kept in the profile as the month of the last
	/// check-in and the number of check-ins in that month. At most one check-in is counted a day.
	/// </summary>
	public class CalendarService
	{
		private Dictionary<string, List<GetCalendarDataRequest.CalendarData>> m_calendarData;

		public Dictionary<string, List<GetCalendarDataRequest.CalendarData>> CalendarData
		{
			get { return m_calendarData; }
		}

		public void SetData(Dictionary<string, List<GetCalendarDataRequest.CalendarData>> data)
		{
			m_calendarData = data;
		}

		/// <summary>
		/// Check-ins already booked this month; none when the last one was in another month.
		/// </summary>
		private int GetBookedCheckins()
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (localPlayer == null || localPlayer.LatestChickinMonth != DateTime.Now.Month)
			{
				return 0;
			}
			return localPlayer.LatestChickinCount;
		}

		/// <summary>
		/// True while today's check-in is still to be rewarded: none booked today (the profile's
		/// calendar keeps the day of the last one).
		/// </summary>
		public bool IsGetReward()
		{
			if (m_calendarData == null || Services.Get<PlayerManager>().GetLocalPlayer(true) == null)
			{
				return false;
			}
			CalendarProcessData last = Services.Get<PlayerManager>().GetLocalPlayer(true).GetProfile().data.calendar?.lastCheckin;
			if (last != null && last.year == DateTime.Now.Year && last.month == DateTime.Now.Month && last.day == DateTime.Now.Day)
			{
				return false;
			}
			return GetBookedCheckins() < GetNowDays();
		}

		/// <summary>
		/// The check-in day the calendar shows as reached, counting today's check-in when it is
		/// still to be rewarded.
		/// </summary>
		public int GetCheckinCounter()
		{
			int booked = GetBookedCheckins();
			return IsGetReward() ? booked + 1 : booked;
		}

		/// <summary>
		/// Books today's check-in into the profile and credits the day's currencies to the balance
		/// (the server grants the day's rewards as the check-in is booked).
		/// </summary>
		public void UpdateCheckInCounter()
		{
			if (!IsGetReward())
			{
				return;
			}
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			localPlayer.LatestChickinCount = GetBookedCheckins() + 1;
			localPlayer.LatestChickinMonth = DateTime.Now.Month;
			localPlayer.GetProfile().data.calendar = new CalendarProcessDataRoot { lastCheckin = new CalendarProcessData { year = DateTime.Now.Year, month = DateTime.Now.Month, day = DateTime.Now.Day }, checkinCounter = localPlayer.LatestChickinCount };
			List<GetCalendarDataRequest.CalendarData> rewards;
			if (m_calendarData.TryGetValue(localPlayer.LatestChickinCount.ToString(), out rewards))
			{
				foreach (GetCalendarDataRequest.CalendarData reward in rewards)
				{
					if (reward.target == "soft_currency")
					{
						localPlayer.AddCoin(reward.data);
					}
					else if (reward.target == "hard_currency")
					{
						localPlayer.AddGold(reward.data);
					}
				}
			}
			localPlayer.SendCalendarCheckinData();
		}

		public int GetTotalDays()
		{
			return DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
		}

		public int GetNowDays()
		{
			return DateTime.Now.Day;
		}

		/// <summary>
		/// A currency reward (target soft_currency or hard_currency) gives its amount; any other
		/// target is an item sku.
		/// </summary>
		public GameInventoryServices.InventoryDataRoot CreateInventoryData(GetCalendarDataRequest.CalendarData data)
		{
			if (data == null)
			{
				return null;
			}
			if (data.target == "soft_currency" || data.target == "hard_currency")
			{
				GameInventoryServices.InventoryDataRoot currency = new GameInventoryServices.InventoryDataRoot();
				currency.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
				currency.CurrencyData = new GameInventoryServices.CurrencyData();
				currency.CurrencyData.CurrencyType = data.target;
				currency.CurrencyData.Amount = data.data;
				return currency;
			}
			return Services.Get<DailyDealService>().CreateInventoryData(data.target);
		}
	}
}
