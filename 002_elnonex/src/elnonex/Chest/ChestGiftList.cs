using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.Chest
{
	/// <summary>
	/// Finds the gift an opened chest or crate left (an unclaimed chest_gacha gift) and claims it.
	/// </summary>
	public class ChestGiftList
	{
		private const string CHEST_GIFT_CATEGORY = "chest_gacha";

		public static int Send()
		{
			return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
				string.Format("gifts/list?categories={0}", CHEST_GIFT_CATEGORY), Callback);
		}

		private static void Callback(int id, string data, object userData)
		{
			ClaimGift.GiftResult result;
			if (HttpRequestError.HandleError(id, data, out result, null))
			{
				return;
			}
			if (result.data == null)
			{
				return;
			}
			for (int i = 0; i < result.data.Length; i++)
			{
				if (result.data[i] != null && !result.data[i].claimed)
				{
					ClaimChestGift.Send(result.data[i].id);
					return;
				}
			}
		}
	}
}
