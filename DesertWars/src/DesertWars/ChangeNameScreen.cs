/*
 * Lets the player edit his name: each time the screen is shown, the field is refilled with the
 * current name, and Ok sends the text as a shared-logic command and then closes the screen.
 */
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class ChangeNameScreen : MonoBehaviour
    {
        [Dependency] private Gui _gui;
        [Dependency] private PlayerIdentity _playerIdentity;

        [SerializeField] private InputField _name;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }

        private void OnEnable()
        {
            _name.text = _playerIdentity.PlayerName;
        }

        public void Ok()
        {
            SharedLogicCommand.PlayerIdentity.SetPlayerName(_name.text);
            Close();
        }

        public void Close()
        {
            _gui.Close(gameObject);
        }
    }
}
