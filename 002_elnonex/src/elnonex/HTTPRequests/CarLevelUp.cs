/*
 * Upgrades a car unit on the game backend and charges the local player for it. Send posts the unit
 * id in both the path and the body, and hands the optional callback to SendPost; Callback casts
 * userData back to that delegate. On success Callback invokes the delegate with the reply, then
 * passes the negated cost to AddCoin.
 */
using ELNONEX.HTTPRequests;
using UnityEngine;
using ELNONEX.Service;

namespace ELNONEX.HTTPRequests
{
public class CarLevelUp
{

	[System.Serializable]
	public class RequestParams
	{
		public int id;
	}
	[System.Serializable]
	public class CarLevelUpRoot
	{
		public int code;
		public CarLevelUpData data;
	}

	[System.Serializable]
	public class CarLevelUpData
	{

       public int cost;
		
       public int leveled_up;
    }
    public  delegate void CarLevelUpCB(CarLevelUpRoot  p_data);

    public static int Send(int carUnitID,CarLevelUpCB cb=null)
	{
		var data = new RequestParams();
		data.id = carUnitID;
		return Utils.Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, $"economy/cars/upgrade/{carUnitID}" , data, Callback ,false, cb);
	}

	private static void Callback(int id, string data, object userData)
	{
		 CarLevelUpRoot  serverData;
		if (HttpRequestError.HandleError(id, data, out serverData, OnHandledError))
		{
			return;
		}
		// The delegate runs before AddCoin. With a null cb the delegate is skipped, but AddCoin
		// still runs.
		if(userData!=null)
		  ((CarLevelUpCB)userData)(serverData);
        //扣钱
        Utils.Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(-serverData.data.cost,"CarLevelUp","0",true);

    }

	 private static void OnHandledError(object userData)
	{
		
	}


}
}
