using UnityEngine;

using System;
using System.Collections.Generic;


using Util;

namespace ZalviMex
{
	public class GUIMenuManager
	{
		public const float BaseFontSize = 14f;
		public const float BaseScreenWidth = 1136f;
		public bool IsInitialed = false;

		private static GUIStyle _buttonStyle;
		private static GUIStyle _labelStyle;
		private static GUIStyle _textStyle;

		public static GUIStyle ButtonStyle { get {
			if (_buttonStyle != null)
				return _buttonStyle;

			_buttonStyle = new GUIStyle(GUI.skin.button);
			_buttonStyle.fontSize = (int)(BaseFontSize * (Screen.width / BaseScreenWidth));
			_buttonStyle.normal.textColor = Color.white;

			return _buttonStyle;
		} }

		public static GUIStyle LabelStyle { get {
			if (_labelStyle != null)
				return _labelStyle;

			_labelStyle = new GUIStyle(GUI.skin.label);
			_labelStyle.fontSize = (int)(BaseFontSize * (Screen.width / BaseScreenWidth));
			_labelStyle.normal.textColor = Color.white;

			return _labelStyle;
		} }

		public static GUIStyle TextStyle { get {
			if (_textStyle != null)
				return _textStyle;

			_textStyle = new GUIStyle(GUI.skin.textField);
			_textStyle.fontSize = (int)(BaseFontSize * (Screen.width / BaseScreenWidth));
			_textStyle.normal.textColor = Color.white;

			return _textStyle;
		} }

		private static GUIMenuManager _Instance = null;

		public static GUIMenuManager Instance()
		{
			if (_Instance == null)
			{
				_Instance = new GUIMenuManager();
			}
			return _Instance;
		}

		public static void Destroy()
		{
			_Instance.ClearGUIMenu();
		}

		List<BaseGUIMenu> mGUIMenus;
		BaseGUIMenu mCurrentMenu;

		public GUIMenuManager()
		{
			Initial();
		}

		private void Initial()
		{
			mGUIMenus = new List<BaseGUIMenu>();
		}

		public void OnGUI()
		{
			if (mCurrentMenu != null)
			{
				mCurrentMenu.OnUpdate();
			}
			else
			{
				OnGUIMain();
			}
		}

		public void GoPrevMenu()
		{
			if (mCurrentMenu == null)
				return;

			int index = mGUIMenus.IndexOf(mCurrentMenu);
			index--;
			if (mCurrentMenu != null)
			{
				mCurrentMenu.OnDeactive();
			}
			if (index < 0)
			{
				mCurrentMenu = null;
			}
			else
			{
				mCurrentMenu = mGUIMenus[index];
				if (mCurrentMenu != null)
				{
					mCurrentMenu.OnActive();
				}
			}
		}
		public void GoNextMenu()
		{
			if (mCurrentMenu == null)
				return;

			int index = mGUIMenus.IndexOf(mCurrentMenu);
			index++;
			if (mCurrentMenu != null)
			{
				mCurrentMenu.OnDeactive();
			}
			if (index >= mGUIMenus.Count)
			{
				mCurrentMenu = null;
			}
			else
			{
				mCurrentMenu = mGUIMenus[index];
				if (mCurrentMenu != null)
				{
					mCurrentMenu.OnActive();
				}
			}
		}
		public void GoMainMenu()
		{
			mCurrentMenu = null;
		}

		public void OnGUIMain()
		{
			int currX = 0;
			int currY = 0;
			int i = 0;
			foreach (BaseGUIMenu menu in mGUIMenus)
			{
				if (GUI.Button(GUIHelper.GUIRect(currX, currY, 100, 40), menu.Title, ButtonStyle))
				{
					if (mCurrentMenu != null)
					{
						mCurrentMenu.OnDeactive();
					}
					mCurrentMenu = menu;
					if (mCurrentMenu != null)
					{
						mCurrentMenu.OnActive();
					}
				}
				i++;
				currX += 100;
				if (i > 10)
				{
					i = 0;
					currX = 0;
					currY += 40;
				}
			}
		}

		public void AddGUIMenu(BaseGUIMenu inMenu)
		{
			mGUIMenus.Add(inMenu);
			inMenu.Manager = this;
		}

		public void ClearGUIMenu()
		{
			mGUIMenus.Clear();
		}

		public int GetGUIMenuCount()
		{
			return mGUIMenus.Count;
		}

		public BaseGUIMenu GetCurrentMenu()
		{
			return mCurrentMenu;
		}
	}
}
