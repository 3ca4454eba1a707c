using UnityEngine;

namespace ZalviMex
{
	public abstract class BaseGUIMenu
	{
		public abstract void OnGUI();
		protected GUIMenuManager mManager;

		protected int rectWidth = 100;
		protected int rectHeight = 40;

		public BaseGUIMenu(string inTitle)
		{
			Title = inTitle;
		}

		public GUIMenuManager Manager
		{
			get
			{
				return mManager;
			}
			set
			{
				mManager = value;
			}
		}

		public void OnUpdate()
		{
			OnDefaultUI();
			OnGUI();
		}

		protected void OnDefaultUI()
		{
			if (GUI.Button(GUIHelper.GUIRect(rectWidth, 0, rectWidth, rectHeight), "<--", GUIMenuManager.ButtonStyle))
			{
				GoPrevMenu();
			}

			if (GUI.Button(GUIHelper.GUIRect(0, 0, rectWidth, rectHeight), "Main Menu", GUIMenuManager.ButtonStyle))
			{
				GoMainMenu();
			}

			if (GUI.Button(GUIHelper.GUIRect(rectWidth * 2, 0, rectWidth, rectHeight), "-->", GUIMenuManager.ButtonStyle))
			{
				GoNextMenu();
			}
		}

		public virtual void OnActive()
		{

		}

		public virtual void OnDeactive()
		{

		}

		protected virtual void OnDestroy()
		{
			
		}

		public string Title { get; private set; }

		public void GoMainMenu()
		{
			if (mManager != null)
			{
				mManager.GoMainMenu();
			}
		}

		public void GoPrevMenu()
		{
			if (mManager != null)
			{
				mManager.GoPrevMenu();
			}
		}

		public void GoNextMenu()
		{
			if (mManager != null)
			{
				mManager.GoNextMenu();
			}
		}
	}
}
