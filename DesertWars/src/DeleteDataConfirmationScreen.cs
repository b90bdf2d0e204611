/*
 * Confirmation dialog for deleting data. The confirm button becomes clickable only when the input
 * text equals "confirm", ignoring case. Pressing it runs OnConfirm, and cancel closes the dialog
 * through the Gui.
 */
using System;
using DesertWars;
using DraviBex;
using DraviBex.UI;
using DraviBex.Utils;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

public class DeleteDataConfirmationScreen : MonoBehaviour
{
    /// <summary>
    /// Defaults to an empty delegate so Invoke has a target even when no caller assigns one.
    /// </summary>
    public Action OnConfirm = ()=>{ };
    
    [Dependency] private Gui _gui;

    [SerializeField] private TMP_InputField input;
    [SerializeField] private Button confirm;
    [SerializeField] private Button cancel;
    
    private void Awake()
    {
        ContainerHolder.Container.BuildUp(this);
        confirm.interactable = false;
        input.onValidateInput += Validate;
        // Deleting or editing text types no character, so the whole text is checked again on each change.
        input.onValueChanged.AddListener(text => confirm.interactable = text.ToLower() == "confirm");
        confirm.onClick.AddListener(() =>
        {
            OnConfirm.Invoke();
        });
        cancel.onClick.AddListener(() =>
        {
            _gui.Close(gameObject);
        });
    }

    /// <summary>
    /// Called before each typed character is inserted. It checks the text as it would read with the
    /// character appended at the end, and returning addedChar unchanged accepts the character.
    /// </summary>
    private char Validate(string text, int charIndex, char addedChar)
    {
        StringCache.builder.Length = 0;
        StringCache.builder.Append(text);
        StringCache.builder.Append(addedChar);
        confirm.interactable = StringCache.builder.ToString().ToLower() == "confirm";
        return addedChar;
    }
}
