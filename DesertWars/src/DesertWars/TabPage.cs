/*
 * Base page with an empty virtual UpdatePage hook that subclasses can override.
 */
using UnityEngine;
using TMPro;
using DraviBex.SharedLogic.Modules;
using UnityEngine.UI;
using UnityDI;

namespace DesertWars
{
    public class TabPage : MonoBehaviour
    {
        protected virtual void UpdatePage()
        {

        }
    }
}
