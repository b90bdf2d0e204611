/*
 * Empty component: Start and Update do nothing.
 */
using DesertWars;
using DraviBex.SharedLogic.Modules;
using UnityDI;
using UnityEngine;
using DG.Tweening;

public class DefeatScreen : MonoBehaviour
{
    private void Start()
    {    
    }

    private void Update()
    {
    }
}
