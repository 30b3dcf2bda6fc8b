/*
 * A fortification room edit that can be removed, refunding a tenth of its price bonus. It can also
 * be flipped between its LEFT and RIGHT variants by creating a room of the mirrored type in its
 * place and then destroying itself.
 */
using System;
using UnityEngine;
using static DataManager.CastleDataManager.CastleData;

public class ReinforcementRoomEdit : BaseRoomEdit
	{
		private const float FORTIFICATION_RETURNED_PRICE_PERCENTAGE = 0.1f;

		public bool flipAble = false;

		public ReinforcementRoomEdit()
		{
		}

		/// <summary>
		/// Sends the removal request and refunds FORTIFICATION_RETURNED_PRICE_PERCENTAGE (0.1) of
		/// the room's price bonus. It then removes the selected room through CastleManager and
		/// deletes the upgrade notification.
		/// </summary>
		public void DestroyFortification()
		{
			Usefull.Request.PostDestroyFortification(_roomName, null, null);

			PriceBonusData priceBonus = new PriceBonusData(this._roomType, PriceBonusData.PBDType.PBD_ROOM, this._roomLevel);
			Singleton.ShoppingMall.IDecideToReturnThisPreciousPriceBonusData(priceBonus, FORTIFICATION_RETURNED_PRICE_PERCENTAGE);

			Singleton.CastleManager.DebugRemoveSelectedRoom();
			GameObject.DestroyImmediate(upgradeNotificationGO);
		}

		public virtual void Flip()
		{
			string flippedName = string.Empty;
			// Names containing neither LEFT nor RIGHT cannot be flipped, and the method returns
			// without changing anything.
			if (name.Contains("LEFT"))
			{
				flippedName = name.Replace("LEFT", "RIGHT");
			}
			else if (name.Contains("RIGHT"))
			{
				flippedName = name.Replace("RIGHT", "LEFT");
			}
			else
				return;

			// Cuts the last seven characters, the length of "(Clone)", so "X_LEFT(Clone)" becomes
			// "X_RIGHT". This relies on "(Clone)" being at the end of the name.
			if (flippedName.Contains("(Clone)"))
			{
				flippedName = flippedName.Remove(flippedName.Length - 7);
			}
			Usefull.Request.PostFlipFortification(this._roomName, null, null);

			// The remaining name must match a RoomType member exactly, otherwise Enum.Parse
			// throws.
			RoomType newRoomType = (RoomType)Enum.Parse(typeof(RoomType), flippedName);

			GameObject.DestroyImmediate(this.upgradeNotificationGO);
        
			// The stored room data is removed and a new room of the flipped type is built with the
			// same position, level and layout id. The profile is pushed before this object is
			// destroyed.
			RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName);
			Singleton.DataManager.CastleManager.Writer.RemoveRoom(roomData);
			Singleton.CastleManager.InstantiateReinforcementRoom(newRoomType, _roomLevel, transform.position.x, transform.position.y, roomData.RoomLayoutID);
			Singleton.CastleManager.myCastle.Rooms.Remove(gameObject);
			Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
			
			GameObject.DestroyObject(gameObject);
        
        	Singleton.CastleManager.myCastle.GetComponent<Castle>().SetFlagInProperPosition();
		}
	}
