/*
 * Loads the utility-AI definitions from a YAML text asset in a bundle, without blocking. Once
 * loaded, it builds a DataBank from them and sends AI_LOADED. getCharacter returns null until that
 * load finishes, if the load failed, or for an unknown id.
 */
using System.IO;
using ELNONEX.AI.Utility.Data;
using ELNONEX.Event;
using ELNONEX.Res;
using ELNONEX.Utils;
using UnityEngine;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace ELNONEX.AI.Utility
{
	public class AIService
	{
		private DataBank m_dataBank;

		public void load()
		{
			ResourceManager rc = Services.Get<ResourceManager>();
			rc.LoadBundleAssetAsync("Assets/Bundles/ai/ai.yaml", "ai", onAiDataLoaded, null);
		}

		public Character getCharacter(int characterId)
		{
			return m_dataBank == null || !m_dataBank.characters.ContainsKey(characterId) ? null : m_dataBank.characters[characterId];
		}

		private void onAiDataLoaded(AssetbundleAssets res, string assetName, object userData)
		{
			// A missing or non-text asset only logs, so m_dataBank stays null and no AI_LOADED
			// event is sent.
			if(res == null || !(res.asset is TextAsset) )
			{
				RiDebug.LogErrorFormat("Failed to load AI data, asset doesn't exist '{0}'", assetName);
				return;
			}
			
			TextAsset ta = (TextAsset)res.asset;
			StringReader yml = new StringReader(ta.text);

	        // With the underscored convention, a property such as className is read from a YAML
	        // key class_name.
	        Deserializer deserializer = new DeserializerBuilder()
	          .WithNamingConvention(new UnderscoredNamingConvention())
	          .Build();

	        Root root = deserializer.Deserialize<Root>(yml);
			m_dataBank = new DataBank(root);

			Services.Get<EventManager>().SendEvent(EGameEvents.AI_LOADED, true, false);
		}
	}
}
