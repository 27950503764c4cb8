/*
 * Offers a static GameSettingsService taken from ServiceLocator on first access and then cached.
 * Once a non-null instance is cached, later changes to the locator's instance are not seen here.
 */
namespace ELNONEX
{
	using UnityEngine;
	
	[System.Obsolete("this class should not be used anymore, use Services instead")]
	public class ServIns : MonoBehaviour
	{
        public static GameSettingsService GameSettingsService
        {
            get
            {
                if (_gameSettingsService == null)
                {
                    _gameSettingsService = ServiceLocator<GameSettingsService>.Instance;
                }
                return _gameSettingsService;
            }
        }

        private static GameSettingsService _gameSettingsService = default;

    }

}
