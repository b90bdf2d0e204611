/*
 * Sets up a chat test client from Unity's Start. The component first fills its injected config
 * from the shared container. It then waits for the ChatClientUnity on the same object to finish
 * its own setup before calling Init with the configured address. After that it subscribes logging
 * handlers and calls Connect with "main" and a fresh Guid. Finally it starts a coroutine that
 * keeps sending messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DesertWars;
using log4net;
using DraviBex.ChatClient;
using DraviBex.SharedLogic.Modules;
using UnityDI;
using UnityEngine;

namespace DesertWars.Assets.DesertWars.scripts.Chat
{
    /// <summary>
    /// A test chat client that connects under a fixed name to the configured chat server and posts a message every
    /// six seconds.
    /// </summary>
    public class ChatIniter : MonoBehaviour {

        [Dependency] private DesertWarsConfig _config;
        private ChatClientUnity _chat;
        ILog _log = LogManager.GetLogger(typeof(ChatIniter));
        
        void Start()
        {
            // BuildUp must run before OnChatInited, which reads _config for the chat address and
            // port.
            ContainerHolder.Container.BuildUp(this);
            _chat = GetComponent<ChatClientUnity>();

            // When the client is already initialised, the handler is called directly instead of
            // being attached to OnInit.
            if (!_chat.Inited)
                _chat.OnInit += OnChatInited;
            else
                OnChatInited();
            
        }

        private void OnChatInited()
        {
            // Init runs before the event handlers are attached and before Connect is called.
            _chat.Init("Player11",_config.ChatIp,_config.ChatPort);
            
            _chat.OnConnected += () => { Debug.LogFormat("ChatClient: Connected"); };
            _chat.OnDisconnected += () => { Debug.LogFormat("ChatClient: Disconnected"); };
            _chat.OnJoinChannel += channel => { Debug.LogFormat("ChatClient: Joined channel {0}",channel); };
            _chat.OnLeaveChannel += channel => { Debug.LogFormat("ChatClient: Left channel {0}",channel); };
            _chat.OnReceiveMessage += OnReceiveMessage;
            
            _chat.Connect("main",Guid.NewGuid());
            
            StartCoroutine(RepeatMessages());
        }

        /// <summary>
        /// Loops for as long as the coroutine lives. Unity ends it when this component is destroyed
        /// or its GameObject is deactivated.
        /// </summary>
        private IEnumerator RepeatMessages()
        {
            while (true)
            {
                yield return new WaitForSeconds(6);
                // Builds the text from the game time in seconds followed by "P1", for example
                // "12.5P1".
                var msg = Time.time + "P1";
                _chat.SendChatMessage(msg,sent =>Debug.Log($"result fro sending {msg} is {sent}"));    
            }
            
        }

        private void OnReceiveMessage(string sender, string message)
        {
            Debug.Log("Atata " + sender + " mes " + message);
        }

      
    }
}
