// Stand-in for TextMeshPro (TMPro): text holders, nothing is drawn.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		private string _text = "";

		public virtual string text { get => _text; set => _text = value ?? ""; }
		public Material fontSharedMaterial { get; set; }

		public void SetText(string text) => this.text = text;
		public void SetText(StringBuilder text) => this.text = text?.ToString();
		public void SetText(string text, float arg0, float arg1) => this.text = Format(text, arg0, arg1, 0f);

		// TMP's own format: {i} or {i:d} where d is the number of decimals.
		private static string Format(string format, float a0, float a1, float a2)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < format.Length; i++)
			{
				int close = format[i] == '{' ? format.IndexOf('}', i) : -1;
				if (close > i + 1 && format[i + 1] >= '0' && format[i + 1] <= '2')
				{
					float v = format[i + 1] == '0' ? a0 : format[i + 1] == '1' ? a1 : a2;
					string spec = format.Substring(i + 2, close - i - 2).TrimStart(':');
					int decimals = int.TryParse(spec, out var d) ? d : 0;
					sb.Append(v.ToString("F" + decimals, CultureInfo.InvariantCulture));
					i = close;
				}
				else
				{
					sb.Append(format[i]);
				}
			}
			return sb.ToString();
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string _text = "";

		public OnValidateInput onValidateInput { get; set; }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		// As in Unity, a validator sees the new text one character at a time; a '\0' it returns is dropped.
		public string text
		{
			get => _text;
			set
			{
				string v = value ?? "";
				if (onValidateInput != null && v != _text)
				{
					var validated = "";
					foreach (char c in v)
					{
						char kept = onValidateInput(validated, validated.Length, c);
						if (kept != '\0')
						{
							validated += kept;
						}
					}
					v = validated;
				}
				if (v != _text)
				{
					_text = v;
					onValueChanged.Invoke(v);
				}
			}
		}
	}
}
