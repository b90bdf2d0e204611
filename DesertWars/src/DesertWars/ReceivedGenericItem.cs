/*
 * Entry that shows a caption and sprite supplied by the caller; it does no lookups or injection of
 * its own.
 */
using DraviBex.SharedLogic.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class ReceivedGenericItem : MonoBehaviour
    {
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Image _icon;
        
        public void ShowItem(string caption, Sprite sprite)
        {
            _name.text = caption;
            _icon.sprite = sprite;
        }
    }
}
