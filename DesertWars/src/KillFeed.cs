/*
 * Shows kill events as short-lived feed rows. Each kill clones a template row to the top of a
 * container and colours its killer and victim icons by team. The row is destroyed 3.5 seconds
 * later.
 */
using System.Collections;
using DG.Tweening;
using DraviBex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KillFeed : MonoBehaviour
{
	[SerializeField] GameObject pooledObject;
	
	[SerializeField] private Transform _container;

	[SerializeField] public Color _myTeamColor;

	[SerializeField] public Color _enemyTeamColor;

	public void OnKill(bool isMyTeamKill, Sprite killerIcon, Sprite victimIcon)
	{
		var kill = Instantiate(pooledObject, _container, false);
		kill.transform.SetAsFirstSibling();
		kill.SetActive(true);
		
		var feedItem = kill.AddComponent<KillFeedItem>();
		
		feedItem.SetImages(kill.GetComponentsInChildrenExceptParent<Image>());
		// The killer icon gets the local team colour only for a kill by the local team, and the
		// victim always gets the other colour.
		feedItem.SetSprites(killerIcon,	victimIcon, isMyTeamKill == false ? _enemyTeamColor : _myTeamColor,  isMyTeamKill == false ? _myTeamColor : _enemyTeamColor);
		StartCoroutine(feedItem.DestroyThis());
	}

	public void ClearFeed()
	{
		// Walks backwards so destroying children doesn't shift the ones still to visit; inactive
		// children are kept.
		for (int i = _container.childCount - 1; i >= 0; i--)
		{
			if (_container.GetChild(i).gameObject.activeSelf == false) continue;
			Destroy(_container.GetChild(i).gameObject);
		}
	}

	private class KillFeedItem : MonoBehaviour
	{
		private Image _killerIcon;
		private Image _victimIcon;

		/// <summary>
		/// Takes the first two child images as killer then victim, so the template's child order
		/// decides which is which.
		/// </summary>
		public void SetImages(Image[] images)
		{
			_killerIcon = images[0];
			_victimIcon = images[1];
		}
		
		public void SetSprites(Sprite killerIcon, Sprite victimIcon, Color killerTeamColor, Color victimTeamColor)
		{
			_killerIcon.sprite = killerIcon;
			_killerIcon.color = killerTeamColor;
			_victimIcon.sprite = victimIcon;
			_victimIcon.color = victimTeamColor;
		}

		public IEnumerator DestroyThis()
		{
			yield return new WaitForSeconds(3.5f);
			Destroy(gameObject);
		}
	}
}
