using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DraviBex.UI
{
	/// <summary>
	/// The screen manager on the UI canvas. It holds one instance of each screen type, a back stack
	/// of screens (only the top one active) and the dialogs open over it. A screen the scene does
	/// not hold is created on first use, under Canvas, or under PopUpCanvas for dialogs.
	/// </summary>
	public class Gui : MonoBehaviour
	{
		private enum Layer
		{
			Screen,
			Dialog,
			Standalone
		}

		private const string PopUpCanvasName = "PopUpCanvas";

		private readonly Dictionary<Type, Component> _instances = new Dictionary<Type, Component>();
		private readonly List<Component> _screens = new List<Component>();
		private readonly List<Component> _dialogs = new List<Component>();
		private GameObject _popUpCanvas;

		/// <summary>Raised with the old and the new top (top dialog, else top screen) when it changes.</summary>
		public event Action<Component, Component> OnChangeScreen;

		public GameObject Canvas
		{
			get
			{
				EnsureCanvases();
				return gameObject;
			}
		}

		public GameObject PopUpCanvas
		{
			get
			{
				EnsureCanvases();
				return _popUpCanvas;
			}
		}

		/// <summary>Null: the canvases render in screen-space overlay.</summary>
		public Camera UiCamera { get; set; }

		/// <summary>The top of the back stack, or a screen shown over it as a dialog.</summary>
		public Component TopScreen
		{
			get
			{
				Purge();
				for (int i = _dialogs.Count - 1; i >= 0; i--)
				{
					if (LayerOf(DefaultScreenType(_dialogs[i].GetType())) == Layer.Screen)
					{
						return _dialogs[i];
					}
				}
				return _screens.Count > 0 ? _screens[_screens.Count - 1] : null;
			}
		}

		public Component TopDialog
		{
			get
			{
				Purge();
				return _dialogs.Count > 0 ? _dialogs[_dialogs.Count - 1] : null;
			}
		}

		public bool AnyVisibleDialog
		{
			get { return TopDialog != null; }
		}

		private Component Current
		{
			get
			{
				var dialog = TopDialog;
				return dialog != null ? dialog : TopScreen;
			}
		}

		private void Awake()
		{
			EnsureCanvases();
		}

		public T Show<T>() where T : Component
		{
			return Show<T>(DefaultScreenType(typeof(T)), true);
		}

		public T Show<T>(GuiScreenType screenType) where T : Component
		{
			return Show<T>(screenType, true);
		}

		/// <summary>Nothing is drawn, so <paramref name="animated"/> changes nothing.</summary>
		public T Show<T>(GuiScreenType screenType, bool animated) where T : Component
		{
			return (T)Show(typeof(T), screenType);
		}

		public T Get<T>() where T : Component
		{
			return (T)(Find(typeof(T)) ?? Create(typeof(T), DefaultScreenType(typeof(T))));
		}

		public void Hide<T>() where T : Component
		{
			var screen = Find(typeof(T));
			if (screen != null)
			{
				Hide(screen.gameObject);
			}
		}

		public void Close<T>() where T : Component
		{
			var screen = Find(typeof(T));
			if (screen != null)
			{
				Close(screen.gameObject);
			}
		}

		/// <summary>
		/// Deactivates the object. A dialog leaves the dialog stack; the top screen leaves the back
		/// stack and the screen under it comes back. A screen deeper in the stack stays there.
		/// </summary>
		public void Hide(GameObject screen, bool animated = true)
		{
			if (screen == null)
			{
				return;
			}
			var from = Current;
			_dialogs.RemoveAll(c => c == null || c.gameObject == screen);
			var top = TopScreen;
			if (top != null && top.gameObject == screen)
			{
				_screens.RemoveAt(_screens.Count - 1);
				Deactivate(screen);
				var previous = TopScreen;
				if (previous != null)
				{
					Activate(previous);
				}
			}
			else
			{
				Deactivate(screen);
			}
			RaiseChange(from);
		}

		/// <summary>Hides the object and drops it from the back stack, so GoBack never returns to it.</summary>
		public void Close(GameObject screen)
		{
			if (screen == null)
			{
				return;
			}
			Hide(screen);
			_screens.RemoveAll(c => c == null || c.gameObject == screen);
		}

		/// <summary>Closes the top dialog, else returns to the previous screen.</summary>
		public void GoBack()
		{
			var dialog = TopDialog;
			if (dialog != null)
			{
				Hide(dialog.gameObject);
			}
			else if (_screens.Count > 1)
			{
				Hide(TopScreen.gameObject);
			}
		}

		private Component Show(Type type, GuiScreenType screenType)
		{
			var layer = LayerOf(screenType);
			var screen = Find(type) ?? Create(type, screenType);
			var from = Current;

			_dialogs.Remove(screen);
			int index = _screens.IndexOf(screen);
			if (layer == Layer.Screen)
			{
				if (index >= 0)
				{
					// Showing a screen from the back stack returns to it: the screens above it close.
					for (int i = _screens.Count - 1; i > index; i--)
					{
						var above = _screens[i];
						_screens.RemoveAt(i);
						Deactivate(above.gameObject);
					}
				}
				else
				{
					var previous = TopScreen;
					_screens.Add(screen);
					if (previous != null)
					{
						Deactivate(previous.gameObject);
					}
				}
			}
			else
			{
				if (index >= 0)
				{
					bool wasTop = index == _screens.Count - 1;
					_screens.RemoveAt(index);
					var previous = TopScreen;
					if (wasTop && previous != null)
					{
						Activate(previous);
					}
				}
				if (layer == Layer.Dialog)
				{
					_dialogs.Add(screen);
				}
			}

			screen.transform.SetAsLastSibling();
			screen.gameObject.SetActive(true);
			Notify(screen.gameObject, ScreenEvent.Enable);
			RaiseChange(from);
			return screen;
		}

		private Component Find(Type type)
		{
			// A destroyed Gui has no screens.
			if (this == null)
			{
				return null;
			}
			Component known;
			if (_instances.TryGetValue(type, out known) && known != null)
			{
				return known;
			}
			_instances.Remove(type);
			var found = FindIn(Canvas, type) ?? FindIn(PopUpCanvas, type);
			if (found == null)
			{
				foreach (var candidate in FindObjectsOfType(type))
				{
					if (candidate.GetType() == type)
					{
						found = (Component)candidate;
						break;
					}
				}
			}
			if (found != null)
			{
				_instances[type] = found;
			}
			return found;
		}

		private static Component FindIn(GameObject root, Type type)
		{
			foreach (var component in root.GetComponentsInChildren<Component>(true))
			{
				if (component.GetType() == type)
				{
					return component;
				}
			}
			return null;
		}

		private Component Create(Type type, GuiScreenType screenType)
		{
			var parent = LayerOf(screenType) == Layer.Dialog ? PopUpCanvas : Canvas;
			// A screen with a prefab of its name is made from it; any other gets a bare object.
			var prefab = Resources.Load<GameObject>(type.Name);
			if (prefab != null)
			{
				var instance = Instantiate(prefab, parent.transform, false);
				instance.name = type.Name;
				instance.SetActive(false);
				_instances[type] = instance.GetComponent(type);
				return _instances[type];
			}
			var go = new GameObject(type.Name);
			go.SetActive(false);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent.transform, false);
			var screen = go.AddComponent(type);
			_instances[type] = screen;
			return screen;
		}

		private void EnsureCanvases()
		{
			if (_popUpCanvas != null)
			{
				return;
			}
			var popUp = transform.Find(PopUpCanvasName);
			if (popUp == null)
			{
				var go = new GameObject(PopUpCanvasName);
				go.AddComponent<RectTransform>();
				go.transform.SetParent(transform, false);
				popUp = go.transform;
			}
			_popUpCanvas = popUp.gameObject;
			if (GetComponent<GraphicRaycaster>() == null)
			{
				gameObject.AddComponent<GraphicRaycaster>();
			}
			if (_popUpCanvas.GetComponent<GraphicRaycaster>() == null)
			{
				_popUpCanvas.AddComponent<GraphicRaycaster>();
			}
		}

		private void Purge()
		{
			_screens.RemoveAll(c => c == null);
			_dialogs.RemoveAll(c => c == null || !c.gameObject.activeSelf);
		}

		private static void Activate(Component screen)
		{
			screen.gameObject.SetActive(true);
			Notify(screen.gameObject, ScreenEvent.Enable);
		}

		private static void Deactivate(GameObject screen)
		{
			if (!screen.activeSelf)
			{
				return;
			}
			Notify(screen, ScreenEvent.Disable);
			screen.SetActive(false);
		}

		private static void Notify(GameObject screen, ScreenEvent evt)
		{
			foreach (var listener in screen.GetComponents<IScreen>())
			{
				listener.OnScreenEvent(evt);
			}
		}

		private void RaiseChange(Component from)
		{
			var to = Current;
			if (from != to && OnChangeScreen != null)
			{
				OnChangeScreen(from, to);
			}
		}

		private static Layer LayerOf(GuiScreenType screenType)
		{
			switch (screenType)
			{
				case GuiScreenType.Screen:
				case GuiScreenType.ShowPlay:
					return Layer.Screen;
				case GuiScreenType.Standalone:
				case GuiScreenType.HUD:
				case GuiScreenType.MapTime:
					return Layer.Standalone;
				default:
					return Layer.Dialog;
			}
		}

		/// <summary>The type a screen gets when shown without one, read from its class name.</summary>
		private static GuiScreenType DefaultScreenType(Type type)
		{
			string name = type.Name;
			if (name.Contains("Popup") || name.Contains("PopUp"))
			{
				return GuiScreenType.Popup;
			}
			if (name.Contains("MessageBox") || name.Contains("Dialog") || name.EndsWith("ConfirmationScreen"))
			{
				return GuiScreenType.Dialog;
			}
			if (name.EndsWith("Overlay") || name.EndsWith("HUD") || name.EndsWith("Hud"))
			{
				return GuiScreenType.Standalone;
			}
			return GuiScreenType.Screen;
		}
	}
}
