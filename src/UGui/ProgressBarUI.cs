/*
 * Progress bar that sets a mask's width to the value/max fraction of the bar's width and can print
 * the two numbers. Setting Value or MaxValue redraws at once. Start draws only if nothing has
 * called SetProgress yet.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;
using Util;

using UnityEngine.UI;

namespace UGui
{
	[ExecuteInEditMode]
	public class ProgressBarUI : MonoBehaviour
	{
		public Image Background;
		public Image Mask;
		public Image Bar;
		public Text ProgressText;
		public string ProgressFormat = "{0}/{1}";
		public bool AllowOverMaxValue;

		private float _defaultWidth;
		private bool _initialized;
		private bool _showProgressText;

		private int _maxValue;
		private int _value;

		public bool ShowProgeressText{
			get{ return ProgressText != null && ProgressText.gameObject.activeSelf; }
			set{ if(ProgressText == null) return; ProgressText.gameObject.SetActive(value); }
		}

		public int MaxValue
		{
			get
			{
				return _maxValue;
			}
			set
			{
				_maxValue = value;
				SetProgress(_value, _maxValue);
			}
		}

		public int Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
				SetProgress(_value, _maxValue);
			}
		}

		void Awake()
		{
			_defaultWidth = Bar.rectTransform.GetWidth();
		}

		void Start()
		{
			if(!_initialized)
				SetProgress(_value, _maxValue);
		}

		public void SetProgress(float inValue, float inMaxValue)
		{
			SetProgress((int)inValue, (int)inMaxValue);
		}

		public void SetProgress(int inValue, int inMaxValue)
		{
			// Awake is not called when UI is not visible, so we need to initanlize it manually
			_defaultWidth = Bar.rectTransform.GetWidth();
			
			_initialized = true;
			_maxValue = inMaxValue;
			// Without AllowOverMaxValue, the value is clamped to 0..max. The width below is capped
			// at full in either case.
			_value = AllowOverMaxValue ? inValue : Mathf.Clamp(inValue, 0, _maxValue);
			// A max of zero empties the mask and returns before the division, so the text is left
			// unchanged.
			if(_maxValue == 0)
			{
				Mask.rectTransform.SetWidth(0);
				return;
			}

			// For example, value 30, max 120 and a default width of 200 give 0.25 × 200 = 50.
			var width = Mathf.Min(1, (float)_value / _maxValue) * _defaultWidth;
			
			Mask.rectTransform.SetWidth(width);
			if (ProgressText != null)
				ProgressText.text = string.Format(ProgressFormat, _value, MaxValue);
		}
	}
}
