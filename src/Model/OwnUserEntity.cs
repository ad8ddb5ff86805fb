/*
 * Part type that ModelUtility.CreateOwnUser builds through CreateAndAddEntity as the user's
 * entity.
 */
using System;
using System.Common;
using Model;
using Protocol;
using UI;

namespace Model
{
	[Aggregate(typeof(Entity))]
	[Factory]
	public class OwnUserEntity : Part
	{
		public void SetUserData(int score, Action<RequestError> action)
		{
		}

		public void GetUserData(Action<int, RequestError> action)
		{
		}
	}
}
