/*
 * Nine SlotSettingService.Slot entries, each in a field named for a coin amount from 500 to
 * 200000; supporting another amount requires a new field.
 */
namespace ELNONEX.RB.Data
{
	[System.Serializable]
	public class SlotCoinsData 
	{
		public SlotSettingService.Slot coins_500;
		public SlotSettingService.Slot coins_1000;
		public SlotSettingService.Slot coins_2000;
		public SlotSettingService.Slot coins_5000;
		public SlotSettingService.Slot coins_10000;
		public SlotSettingService.Slot coins_20000;
		public SlotSettingService.Slot coins_50000;
		public SlotSettingService.Slot coins_100000;
		public SlotSettingService.Slot coins_200000;
	}
}
