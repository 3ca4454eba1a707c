/*
 * Shows one recipe tree per elemental page and lets the player spend creative points to learn a
 * recipe. On first open, BeforeOpen builds the trees from RecipesDataManager page data and
 * requests the Fire page as default. OnPageShow activates only the chosen tree, binds it to the
 * scroll view and focuses an icon. Every focus change goes through OnIconClicked to RefreshInfo,
 * which fills the cost, button and status texts. Learning re-checks locally, asks for confirmation
 * once the Recipe tutorial is done, and then sends the server request. The reply updates saved
 * points and mix flags and refreshes every icon.
 */
using UGui;
using Util;
using System;
using System.Collections.Generic;
using Obrivel;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
	public class RecipesPanel : BaseZalviMexPanel
	{
		public enum ERecipesPage
		{
			Earth,
			Fire,
			Ice,
			Thunder,
		}

		/// <summary>
		/// Order must match ERecipesPage and the page indices used in MakeRecipeTree; an index
		/// outside 0 to 3 throws.
		/// </summary>
		protected static E_Property[] PageProperties = new E_Property[] { E_Property.Earth, E_Property.Fire, E_Property.Ice, E_Property.Thunder };

		public static E_Property GetPageProperty(int inPageIndex)
		{
			return PageProperties[inPageIndex];
		}

		public const string Name = "UGuiPrefabs/RecipesPanel";

		public List<RecipeTree> RecipeTrees { get; protected set; }

		/// <summary>
		/// Delegates to the current tree: the getter reads null and the setter does nothing while
		/// no page is shown.
		/// </summary>
		public RecipeIcon FocusIcon
		{
			get
			{
				if (CurrentTree == null) return null;
				return CurrentTree.FocusIcon;
			}
			set
			{
				if (CurrentTree == null) return;
				CurrentTree.SetFocus(value);
			}
		}

		public RecipeTree CurrentTree { get; protected set; }

		public RecipeTree PrefabTree;
		public GameObject TreeRoot;
		public ScrollRect ScrollView;

		public ItemInfoUI InfoUi;
		
		public Button ButtonRecipeLearn;
		public Image ImageRecipLearn;
		public Text TextCp;
		public Text TextCpCost;
		public Text TextLearn;
		public Text TextRecipeLearn;

		public List<RecipePreSkill> RecipePreSkills;

		/// <summary>
		/// Trees are built once; later opens reuse them.
		/// </summary>
		protected bool FirstTimeOpen = true;

		/// <summary>
		/// Before any page has been shown, CurrentTree is null, so OnShow only refreshes the point
		/// display.
		/// </summary>
		private void OnEnable()
		{
			OnShow();
		}

		public override void BeforeOpen()
		{
			if (FirstTimeOpen == false) return;

			MakeRecipeTree();
			SetDefaultPage((int)ERecipesPage.Fire);

			FirstTimeOpen = false;
		}

		public override void AfterOpen()
		{
			FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.Recipe);
		}

		protected void MakeRecipeTree()
		{
			RecipesDataManager manager = FrameworkManager.GetFramework<RecipesDataManager>();
			// Requests as many trees as ERecipesPage has names (four); index i selects both the
			// tree's property and its hierarchy data.
			RecipeTrees = TreeRoot.GetComponentsInChildren<RecipeTree>(PrefabTree, Enum.GetNames(typeof(ERecipesPage)).Length);

			for (int i = 0; i < RecipeTrees.Count; i++)
			{
				RecipeTree tree = RecipeTrees[i];
				E_Property prop = GetPageProperty(i);
				RecipeHierarchyData hierarchy = manager.GetPageHierarchyData(i);

				tree.Refresh(hierarchy);
				// Every tree stays hidden until OnPageShow activates the one for the chosen page.
				tree.gameObject.SetActive(false);
				tree.name = "RecipeTree_" + prop;
			}
		}

		protected override void OnPageShow(int inPageIndex)
		{
			UIHelper.SetColor(ImageRecipLearn, MainBoardUi.ImageBase.color);

			// Cleared first so that an index matching no tree leaves no current tree and no scroll
			// content.
			CurrentTree = null;
			ScrollView.content = null;

			for (int i = 0; i < RecipeTrees.Count; i++)
			{
				RecipeTree tree = RecipeTrees[i];
				bool isCurrent = i == inPageIndex;

				UIHelper.SetActive(tree, isCurrent);
				if (isCurrent)
				{
					CurrentTree = tree;
					ScrollView.content = CurrentTree == null ? null : CurrentTree.GetComponent<RectTransform>();
					tree.RefreshLink();
				}
			}

			OnShow();

			ScrollToIcon(FocusIcon);
		}

		protected void OnShow()
		{
			// Focus priority is the first learnable icon, then the tree's first icon; with
			// neither, focus is left unchanged.
			RecipeIcon firstLearn = CurrentTree != null ? CurrentTree.FindFirstCanLearn() : null;
			if (firstLearn != null)
			{
				OnIconClicked(firstLearn);
			}
			else if (CurrentTree != null && CurrentTree.TreeIcons.Count > 0)
			{
				OnIconClicked(CurrentTree.TreeIcons[0]);
			}

			RefreshPlayerCp();
		}

		public void OnButtonRecipeLearnClicked()
		{
			UIAudioHelper.Play(eAudioType.Select);

			if (FocusIcon == null) return;

			DoRecipeLearn(FocusIcon.Data);
		}

		public void OnIconClicked(RecipeIcon inIcon)
		{
			UIAudioHelper.Play(eAudioType.Select);

			FocusIcon = inIcon;
			RefreshInfo(FocusIcon);
		}

		public void RefreshPlayerCp()
		{
			TextCp.text = ManagerSave.Player.PlayerCreative.ToString();
		}

		public void RefreshInfo(RecipeIcon inIcon)
		{
			RefreshPlayerCp();

			UIHelper.SetActive(InfoUi, inIcon != null);
			if (inIcon == null)
			{
				InfoUi.Refresh(null);

				UIHelper.SetInteractable(ButtonRecipeLearn, false);
				UIHelper.SetText(TextCpCost, "0");
				UIHelper.SetColor(TextCpCost, ColorSetting.Instance.GetTextColor("TextPrice"));
				UIHelper.SetText(TextLearn, string.Empty);

				RefreshPreSkills(null);
				return;
			}

			// A learned recipe costs 0 and so always counts as enough. For example, Cp 50 against
			// 30 points gives a red cost, the CpNotEnough label and a disabled button.
			int cost = inIcon.Learned ? 0 : inIcon.Data.Cp;
			bool enough = cost <= ManagerSave.Player.PlayerCreative;

			UIHelper.SetText(TextCpCost, cost.ToString());
			UIHelper.SetColor(TextCpCost, ColorSetting.Instance.GetTextColor(enough ? "TextPrice" : "TextRed"));

			// Learning needs enough points, the recipe not yet learned, and CanLearn.
			UIHelper.SetInteractable(ButtonRecipeLearn, enough && inIcon.Learned == false && inIcon.CanLearn);

			InfoUi.Refresh(new unitItem() { Info = inIcon.Data.ItemData });

			if (inIcon.Learned == true)
			{
				// 已學過
				UIHelper.SetText(TextRecipeLearn, LocalizeManager.Instance.GetMessage("Recipe_Learned"));
			}
			else
			{
				// 未學過
				UIHelper.SetText(TextRecipeLearn,
					LocalizeManager.Instance.GetMessage(enough ?
					"Button_RecipeLearn" : "Button_CpNotEnough"));
			}

			if (inIcon.Learned == true)
			{
				// 已學習
				UIHelper.SetText(TextLearn, LocalizeManager.Instance.GetMessage("Recipe_Learned"));
				UIHelper.SetColor(TextLearn, ColorSetting.Instance.GetTextColor("TextWhite"));
			}
			else if (inIcon.CanLearn == true)
			{
				// 未學習
				UIHelper.SetText(TextLearn, LocalizeManager.Instance.GetMessage("Recipe_CanLearn"));
				UIHelper.SetColor(TextLearn, ColorSetting.Instance.GetTextColor("TextGreen"));
			}
			else
			{
				// 前置技
				UIHelper.SetText(TextLearn, LocalizeManager.Instance.GetMessage("Recipe_Unlearn"));
				UIHelper.SetColor(TextLearn, ColorSetting.Instance.GetTextColor("TextRed"));
			}

			RefreshPreSkills(inIcon.Data.Parents);
		}

		/// <summary>
		/// Slots past the end of inData, or every slot when it is null, are refreshed with null;
		/// parents beyond the slot count are not shown.
		/// </summary>
		public void RefreshPreSkills(List<RecipeData> inData)
		{
			for (int i = 0; i < RecipePreSkills.Count; i++)
			{
				RecipePreSkill recipePreSkill = RecipePreSkills[i];
				RecipeData data = null;
				if (inData != null && i < inData.Count)
				{
					data = inData[i];
				}

				recipePreSkill.Refresh(data);
			}
		}

		protected void DoRecipeLearn(RecipeData inData)
		{
			// Repeats the button's checks so a stale click cannot send a request.
			if (inData.Learned) return;

			if (inData.CheckCanLearn() == false) return;
			if (inData.Cp > ManagerSave.Player.PlayerCreative) return;

			string message = LocalizeManager.Instance.GetMessage("RecipeLearn_Question");
			message = string.Format(message, inData.Cp, inData.ItemData.Name);

			// During the Recipe tutorial the confirmation dialog is skipped and the request goes
			// out directly.
			if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Recipe) == true)
			{
				MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, message, (bool inResult) =>
				{
					if (inResult == true)
					{
						ConnectLearn(inData);
					}
				}, new PlayerHaveUI.OwnerKindParam()
				{
					Kind = E_OwnerKind.CreativePoint,
				});
			}
			else
			{
				ConnectLearn(inData);
			}
		}

		protected void ConnectLearn(RecipeData inData)
		{
			JSONObject data = new JSONObject();
			data.AddField("id", inData.Info.ID);

			ManagerConnect.Revision.DoSkillTree(data, (JSONObject _callback) =>
			{
				if (ManagerInfo.ServerCallbackCheck(MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning), _callback) == false) return;

				UIAudioHelper.Play(eAudioType.MixStart);

				int mix_id = _callback.GetIntValue("id");

				// A non-positive id stops after the sound, leaving points and icons untouched.
				if (mix_id <= 0) return;

				int cpRemain = _callback.GetIntValue("cp");

				if (ManagerSave.Flags.IsMixExist(mix_id) == false)
				{
					ManagerSave.Flags.SetMixData(new MixData() { flags_mixtable_id = mix_id, lv = 1 });
				}

				// The difference is taken before overwriting; for example, 120 points with 70
				// remaining logs 50 spent.
				int cpDiff = ManagerSave.Player.PlayerCreative - cpRemain;
				ManagerSave.Player.PlayerCreative = cpRemain;
				GoogleAnalyticsSingleton.Instance.LogEvent(eTrackerEvent.DoRecipeLearn.ToString(), mix_id.ToString(), string.Empty, cpDiff);

				foreach (RecipeIcon icon in CurrentTree.TreeIcons)
				{
					icon.RefreshLearn();
				}

				RefreshInfo(FocusIcon);

				MixItemResultPanel panel = CanvasControl.Instance.ShowPanel<MixItemResultPanel>("UGuiPrefabs/MixItemResultPanel");
				panel.Refresh(inData.Info.ID, 3f);
			});
		}
		
		public void ScrollToIcon(RecipeIcon inIcon)
		{
			if (inIcon == null) return;

			//　前置技最高往上滑一格
			int levels = Mathf.Clamp(CurrentTree == null ? 0 : CurrentTree.HierarchyLevels.Count, 1, int.MaxValue);
			// Icons on the last level or deeper scroll fully to the bottom.
			if (inIcon.Data.HierarchyLevel >= levels - 1)
			{
				ScrollView.verticalNormalizedPosition = 0f;
				return;
			}

			// For example, 5 levels and HierarchyLevel 2 gives 1 - 0.4 = 0.6, while level 0 gives
			// 1, the top.
			ScrollView.verticalNormalizedPosition = 1f - Mathf.Clamp((float)inIcon.Data.HierarchyLevel / levels, 0f, 1f);
		}
	}
}
