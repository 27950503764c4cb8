using System.Collections.Generic;

namespace ELNONEX.RB.Data
{
	/// <summary>
	/// Every car's resources and handling, put together from the car_res_* sections of app data:
	/// each car (car_res_settings) names its classification (handling and body prefab), vehicle
	/// type (body material), wheel type and material, light and pipe flame, which are looked up
	/// in their own sections; car_res_Images gives its 2D image. Wheel and topper items come from
	/// their own sections.
	/// </summary>
	public class CarResSettings
	{
		private const string CAR_RES_PATH = "Assets/Bundles/Car/";

		/// <summary>
		/// A car's handling is its classification's (the fields it inherits); the rest is the car's own.
		/// </summary>
		public class Setting : CarClassificationData
		{
			public new int id;

			public string resourcePath = string.Empty;
			public string carBundleName = string.Empty;
			public string carBodyMaterialPath = string.Empty;
			public string wheelResourcePath = string.Empty;
			public string wheelMaterialPath = string.Empty;
			public string lightResourcePath = string.Empty;
			public string pipeFlameResourcePath = string.Empty;
			/// <summary>
			/// Team material of the body and its bundle; no section sets them, so the body keeps
			/// the material it has.
			/// </summary>
			public string orangeMaterialPath = string.Empty;
			public string carMaterialsBundleName = string.Empty;
			public string car2Dimage = string.Empty;
			public string car2DimagesAtlas = string.Empty;
			/// <summary>
			/// X offsets of the car's name and sub name on the right-aligned name labels.
			/// </summary>
			public float carNamePosition;
			public float carSubNamePosition;

			/// <summary>
			/// Steering values the classification does not carry; they start as the model
			/// physics defaults (ModelBasePhysics).
			/// </summary>
			public float wheelHeavierValue = 0.8f;
			public float lowSpeedAngle = 70;
			public float highSpeedAngle = 20;
			public float normalSpeed = 6;
			public float collisionTopVelocityRatio = 1.0f;
		}

		private List<Setting> m_datas = new List<Setting>();
		private Dictionary<int, Setting> m_dataMap = new Dictionary<int, Setting>();
		private Dictionary<string, string> m_wheelTypePaths = new Dictionary<string, string>();
		private Dictionary<string, string> m_wheelMaterialPaths = new Dictionary<string, string>();
		private Dictionary<string, WheelItemData> m_wheelItems = new Dictionary<string, WheelItemData>();
		private Dictionary<string, TopperItemData> m_topperItems = new Dictionary<string, TopperItemData>();

		/// <summary>
		/// Rebuilds every car's setting from the sections; a car whose classification is unknown
		/// is left out.
		/// </summary>
		public void AddServerSettingData(CarSettingRoot cars, CarClassificationRoot classifications, CarTypeRoot vehicleTypes,
			WheelTypeRoot wheelTypes, WheelMaterialRoot wheelMaterials, LightTypeRoot lightTypes, pipeFlameRoot pipeFlames, ImageRoot images)
		{
			m_datas.Clear();
			m_dataMap.Clear();
			m_wheelTypePaths.Clear();
			m_wheelMaterialPaths.Clear();

			var classificationMap = new Dictionary<string, CarClassificationData>();
			foreach (var data in classifications.datas) classificationMap[data.id] = data;
			var vehicleTypeMap = new Dictionary<string, string>();
			foreach (var data in vehicleTypes.datas) vehicleTypeMap[data.id] = data.carBodyMaterialPath;
			foreach (var data in wheelTypes.datas) m_wheelTypePaths[data.id] = data.wheelResourcePath;
			foreach (var data in wheelMaterials.datas) m_wheelMaterialPaths[data.id] = data.wheelMaterialPath;
			var lightMap = new Dictionary<string, string>();
			foreach (var data in lightTypes.datas) lightMap[data.id] = data.lightResourcePath;
			var pipeFlameMap = new Dictionary<string, string>();
			foreach (var data in pipeFlames.datas) pipeFlameMap[data.id] = data.pipeFlameResourcePath;
			var imageMap = new Dictionary<int, ImageData>();
			foreach (var data in images.datas) imageMap[data.id] = data;

			foreach (var car in cars.datas)
			{
				CarClassificationData classification;
				if (!classificationMap.TryGetValue(car.classification, out classification))
				{
					RiDebug.LogErrorFormat("Car {0} has unknown classification {1}", car.id, car.classification);
					continue;
				}

				Setting setting = new Setting();
				setting.id = car.id;
				setting.resourcePath = CAR_RES_PATH + classification.bodyResPath;
				setting.carBundleName = setting.resourcePath.ToLower();
				setting.carBodyMaterialPath = GetPath(vehicleTypeMap, car.vehicleType);
				setting.wheelResourcePath = GetPath(m_wheelTypePaths, car.wheelType);
				setting.wheelMaterialPath = GetPath(m_wheelMaterialPaths, car.wheelMaterial);
				setting.lightResourcePath = GetPath(lightMap, car.lightType);
				setting.pipeFlameResourcePath = GetPath(pipeFlameMap, car.pipeFlameType);
				ImageData image;
				if (imageMap.TryGetValue(car.id, out image))
				{
					setting.car2Dimage = image.car2Dimage;
					setting.car2DimagesAtlas = image.car2DimagesAtlas;
				}

				foreach (var field in typeof(CarClassificationData).GetFields())
				{
					field.SetValue(setting, field.GetValue(classification));
				}

				m_datas.Add(setting);
				m_dataMap[setting.id] = setting;
			}
		}

		private static string GetPath(Dictionary<string, string> paths, string id)
		{
			string path;
			if (id != null && paths.TryGetValue(id, out path))
			{
				return path;
			}
			return string.Empty;
		}

		public void SetWheelData(WheelItemsRoot data)
		{
			m_wheelItems.Clear();
			foreach (var item in data.data) m_wheelItems[item.sku] = item;
		}

		public void SetTopperData(TopperItemsRoot data)
		{
			m_topperItems.Clear();
			foreach (var item in data.data) m_topperItems[item.sku] = item;
		}

		public Setting GetSetting(int carId)
		{
			Setting setting;
			m_dataMap.TryGetValue(carId, out setting);
			return setting;
		}

		public Setting GetRandomSetting()
		{
			if (m_datas.Count == 0)
			{
				return null;
			}
			return m_datas[UnityEngine.Random.Range(0, m_datas.Count)];
		}

		public List<Setting>.Enumerator GetDatasEnumerator()
		{
			return m_datas.GetEnumerator();
		}

		/// <summary>
		/// A new list, so the caller may change it.
		/// </summary>
		public List<int> GetAllCarIds()
		{
			var carIds = new List<int>();
			for (int i = 0; i < m_datas.Count; i++)
			{
				carIds.Add(m_datas[i].id);
			}
			return carIds;
		}

		public WheelItemData GetWheelItemData(string sku)
		{
			WheelItemData data = null;
			if (sku != null) m_wheelItems.TryGetValue(sku, out data);
			return data;
		}

		public TopperItemData GetTopperItemData(string sku)
		{
			TopperItemData data = null;
			if (sku != null) m_topperItems.TryGetValue(sku, out data);
			return data;
		}

		public string GetWheelTypePath(string wheelType)
		{
			return GetPath(m_wheelTypePaths, wheelType);
		}

		public string GetWheelMaterialPath(string wheelMaterial)
		{
			return GetPath(m_wheelMaterialPaths, wheelMaterial);
		}
	}
}
