// Stand-in for the Unity engine's UI and events, written for this project (not Unity's code): the
// controls hold their values; a slider's or toggle's onValueChanged fires whenever its value
// changes, also when set from code, as in the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public class UnityEvent {
		private readonly List<Action> _calls = new List<Action>();

		public void AddListener(Action call) {
			_calls.Add(call);
		}

		public void Invoke() {
			foreach (Action call in _calls)
				call();
		}
	}

	public class UnityEvent<T0> {
		private readonly List<Action<T0>> _calls = new List<Action<T0>>();

		public void AddListener(Action<T0> call) {
			_calls.Add(call);
		}

		public void Invoke(T0 arg) {
			foreach (Action<T0> call in _calls)
				call(arg);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
	}

	public class Image : Component {
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f);
	}

	public class Button : Component {
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Component {
		private float _value;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value {
			get { return _value; }
			set {
				float v = Math.Clamp(value, 0f, 1f);
				if (v != _value) {
					_value = v;
					onValueChanged.Invoke(v);
				}
			}
		}
	}

	public class Toggle : Component {
		private bool _isOn = true;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn {
			get { return _isOn; }
			set {
				if (value != _isOn) {
					_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}
}

namespace UnityEngine.SceneManagement {
	/// <summary>
	/// GUIManager names this namespace; none of its members is called.
	/// </summary>
	public static class SceneManager {
	}
}
