/*
 * Holds user data and settings created at Start, and saves the user data on Save or on application
 * quit.
 */
using Data;
using UnityEngine;

namespace Services
{
	[Service(typeof(LocalStoreService))]
	public class LocalStoreService : Service
	{
		public XmlUserData UserData
		{
			get;
			private set;
		}
		public XmlSettings Settings
		{
			get;
			private set;
		}

		void Start()
		{
			UserData = XmlUserData.Create();
			Settings = XmlSettings.Create(null);
		}

		public void Save()
		{
			// Save creates the user data itself if Start has not run yet.
			if (UserData == null)
			{
				UserData = XmlUserData.Create();
			}
			UserData.Save();
		}

		void OnApplicationQuit()
		{
			Save();
		}
	}
}
