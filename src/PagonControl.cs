/*
 * Shows a rank emblem. The player's trophies map to a rank, each block of three ranks gets its own
 * background, and the rank's place inside its block sets how many of three identical icons are
 * visible. The icoSlot objects serve only as position markers, and their local positions are
 * copied onto the visible icons.
 */
using System;
using UnityEngine;

public class PagonControl : BaseControlContainer {
	
	
	public GameObject pagonBackground;
	
	public GameObject ico1;
	public GameObject ico2;
	public GameObject ico3;
	
	public GameObject icoSlot1;
	public GameObject icoSlot2a;
	public GameObject icoSlot2b;
	
	public GameObject icoSlot3a;
	public GameObject icoSlot3b;
	public GameObject icoSlot3c;
	
	#region Protected Methods
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}

	#endregion
	
	
	public void	SetPagon(int iTrophies)
	{
		// Integer division runs before FloorToInt. Rank 5 gives level 1 and id 1, so
		// "pagonBackground02", "pagonIco02" and two icons; rank 3 gives level 0 and id 2, so three
		// icons. A rank of 0 or less gives id -1, so no branch below runs and the icons keep their
		// earlier state.
		int iRank = Singleton.DataViewer.EconomyData.GetPlayerRankByTrophies(iTrophies);
		
		// 1-2-3		=> pagon lvl 1 OR
		// 1-2-3-1		=> pagon lvl 2 OR
		// 1-2-3-1-2	=> pagon lvl 3 OR
		// 1-2-3-1-2-3	=> pagon lvl 4 OR
		
		int iPagonLevel = Mathf.FloorToInt((iRank-1)/3);
		int iPagonId = Mathf.FloorToInt((iRank-1)%3);
		
		
		string pagonBackgroundSprite = "pagonBackground" + String.Format("{0:00}",(iPagonLevel+1));
		Usefull.Sprite.ChangeSprite(pagonBackground, pagonBackgroundSprite);
		
		string pagonIcoSprite = "pagonIco" + String.Format("{0:00}",(iPagonId+1));
		Usefull.Sprite.ChangeSprite(ico1, pagonIcoSprite);
		Usefull.Sprite.ChangeSprite(ico2, pagonIcoSprite);
		Usefull.Sprite.ChangeSprite(ico3, pagonIcoSprite);
		
		// move icons accordingly to champion count
		
		if (iPagonId==0) // 1 champion
		{
			ico1.GetComponent<BaseControl>().Activate(true);
			ico2.GetComponent<BaseControl>().Activate(false);
			ico3.GetComponent<BaseControl>().Activate(false);
			Usefull.SetLocalPosition(ico1, icoSlot1.transform.localPosition);
		}
		else if (iPagonId==1) // 2 champions
		{
			ico1.GetComponent<BaseControl>().Activate(true);
			ico2.GetComponent<BaseControl>().Activate(true);
			ico3.GetComponent<BaseControl>().Activate(false);
			Usefull.SetLocalPosition(ico1, icoSlot2a.transform.localPosition);
			Usefull.SetLocalPosition(ico2, icoSlot2b.transform.localPosition);
		}
		else if (iPagonId==2) // 3 champions
		{
			ico1.GetComponent<BaseControl>().Activate(true);
			ico2.GetComponent<BaseControl>().Activate(true);
			ico3.GetComponent<BaseControl>().Activate(true);
			Usefull.SetLocalPosition(ico1, icoSlot3a.transform.localPosition);
			Usefull.SetLocalPosition(ico2, icoSlot3b.transform.localPosition);
			Usefull.SetLocalPosition(ico3, icoSlot3c.transform.localPosition);
		}
	}
}
