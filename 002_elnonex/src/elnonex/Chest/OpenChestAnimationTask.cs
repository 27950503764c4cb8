/*
 * Plays the chest-opening animation for the chest the ChestService is currently opening. The
 * constructor stores the view and at once picks an animation index from that chest's sku. Destroy
 * removes the view's GameObject and clears the reference.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.UI.Views;

namespace ELNONEX.Chest
{
	public class OpenChestAnimationTask : IDestroyable
	{
		private OpenChestAnimationView m_view;

		public OpenChestAnimationTask(OpenChestAnimationView view)
		{
			m_view = view;
			OpenChest();
		}

		public void Destroy()
		{
			if (m_view != null)
			{
				MonoBehaviour.Destroy(m_view.gameObject);
				m_view = null;
			}
		}

		private void OpenChest()
		{
			string[] spl = {"_"};
			var str = Services.Get<ChestService>().OpeningChestData.sku.Split(spl, System.StringSplitOptions.RemoveEmptyEntries);
			// The sku is split on underscores and its second token picks the index. For example
			// "x_gold_y" gives 1, and any token not listed falls back to 0.
			switch (str[1])
			{
				case "ftue":
					m_view.OpenCountdownChest(0);
					break;
				case "silver":
					m_view.OpenCountdownChest(0);
					break;
				case "gold":
					m_view.OpenCountdownChest(1);
					break;
				case "platinum":
					m_view.OpenCountdownChest(2);
					break;
				case "diamond":
					m_view.OpenCountdownChest(3);
					break;

				default:
					m_view.OpenCountdownChest(0);
					break;
			}
		}
   
	}

}
