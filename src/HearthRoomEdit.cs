/*
 * A resource storage room tied to the THRONE resource. Its upgrade text lists how the throne's
 * room limits change for each room definition between the current level and the next one.
 */
using System;
using System.Collections.Generic;
using static DataManager.BalconomyDataManager;
using static DataManager.CastleDataManager.CastleData;
using UnityEngine;

	public class HearthRoomEdit : BaseResourceStorageRoomEdit
	{
		public HearthRoomEdit()
		{
		}

		public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
		{
			return ResourceManager.ResourceType.THRONE;
		}

		public override string GetUpgradeDescription()
		{
			string caption = string.Empty;
			foreach (RoomDefinition roomDefinition in Singleton.DataManager.BalconomyManager.Viewer.GetAllRoomDefinitionList())
			{
				int limitOld = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(roomDefinition.id, this._roomLevel);
				int limitNew = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(roomDefinition.id, this._roomLevel + 1);
				int limitDif = limitNew - limitOld;
				// Only increases are listed. A room rising from a limit of 0 is marked "(new)";
				// any other room shows the increase, so going from 2 to 5 adds "Name +3, ".
				if (limitDif > 0)
				{
					if (limitOld == 0 && limitNew > 0)
					{
						caption += Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(roomDefinition.id) + " (new), ";
					}
					else
					{
						caption += Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(roomDefinition.id) + " +" + limitDif + ", ";
					}
				}
			}
			// If any increase was listed, a localized header is put in front and the trailing ", "
			// is replaced by a period. With no increases, an empty string is returned.
			if (!String.IsNullOrEmpty(caption))
			{
				caption = Singleton.TextManager.GetText("UNLOCKROOM") + " \n" + caption;
				caption = caption.Remove(caption.Length - 2, 2);
				caption += ".";
			}
			return caption;
		}
	}
