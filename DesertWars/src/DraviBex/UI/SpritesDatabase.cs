using System.Collections.Generic;
using UnityEngine;

namespace DraviBex.UI
{
	/// <summary>
	/// The game's sprites by name. Nothing is drawn here, so each name gets a blank sprite of that
	/// name, made once; no name gives null.
	/// </summary>
	public class SpritesDatabase
	{
		private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

		public Sprite GetSprite(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Sprite sprite;
			if (!_sprites.TryGetValue(name, out sprite) || sprite == null)
			{
				sprite = new Sprite { name = name };
				_sprites[name] = sprite;
			}
			return sprite;
		}
	}
}
