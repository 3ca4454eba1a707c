/*
 * Builds and manages the scrollable list of fragment icons and tracks which character is focused.
 * Refresh merges the player's fragment entries with owned characters, fills the icons in order,
 * sorts them and then sets focus with auto-scroll. Every focus change calls OnFocusNotify, so
 * another component can follow the selection.
 */
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class CharacterFragmentListUI : MonoBehaviour
{
    public CharacterFragmentIcon IconPrefab;
    public ScrollRect ScrollRect;
    public GameObject Container;
    public SortUI SortUi;

    /// <summary>
    /// Kept across refreshes so a later Refresh restores the same focus; 0 stands for the first
    /// icon.
    /// </summary>
    public int FocusCharacterId { get; protected set; }
    public CharacterFragmentIcon FocusIcon { get; protected set; }
    public Action<CharacterFragmentIcon> OnFocusNotify;
    public List<CharacterFragmentData> Datas { get; protected set; }
    public List<CharacterFragmentIcon> Icons { get; protected set; }
    public bool Initialized { get; protected set; }

    public List<CharacterFragmentData> GetFragmentDataList()
    {
        // Starts from a copy of the fragment entries, then adds a zero-count entry for each owned
        // character that has none. For example, fragments for ids 1 and 2 plus owned characters 2
        // and 3 yield entries 1, 2 and a new 3 with count 0.
        List<CharacterFragmentData> list = new List<CharacterFragmentData>(ManagerSave.Player.CharacterFragments);
        foreach(unitCharacter character in ManagerSave.Player.Characters)
        {
            if (list.Exists(x => { return x.character_id == character.DataID; })) 
                continue;
            list.Add(new CharacterFragmentData(){ character_id = character.DataID, character_count = 0});
        }

        return list;
    }

    private string _prefabName = string.Empty;
    public void Refresh()
    {
        Debug.Log("FragmentListUI.Refresh");
        Initialized = true;
        // The prefab name is read once and used as the base for numbered icon names, so icon 3 is
        // named with "_3" appended.
        if (string.IsNullOrEmpty(_prefabName))
            _prefabName = IconPrefab.name;

        Datas = GetFragmentDataList();
        // The loop below indexes Icons up to Datas.Count, so the returned list must hold at least
        // that many icons.
        Icons = Container.GetComponentsInChildren(IconPrefab, Datas.Count);
        for (int i = 0; i < Datas.Count; ++i)
        {
            CharacterFragmentIcon icon = Icons[i];
            CharacterFragmentData data = Datas[i];
            icon.name = _prefabName + "_" + i;
            icon.Refresh(data);
        }

        // The sort callback is assigned again on each refresh, and one sort runs before focus is
        // set.
        SortUi.Initial(ESortType.SortCharcterFragment);
        SortUi.OnSortCallback = OnSortClicked;
        SortUi.gameObject.SetActive(true);
        SortUi.DoSort();

        TutorialManager tm = FrameworkManager.GetFramework<TutorialManager>();
        // While the fragment tutorial is unfinished, focus is forced to character id 11001; after
        // that the previous FocusCharacterId is restored.
        if (!tm.IsTutorialFinished(E_TutorialFlag.Fragment))
            SetFocus(11001, true);
        else
        {
            SetFocus(FocusCharacterId, true);
        }
    }

    public CharacterFragmentIcon SetFocus(int inCharacterId, bool inAutoScrollTo = false)
    {
        // An id of 0 falls back to the first icon's character. A non-zero id that no entry has, or
        // any non-zero id when there are no icons, is reset to 0 and does not fall back to the
        // first icon.
        if (inCharacterId == 0)
        {
            if (Icons != null && Icons.Count > 0)
                inCharacterId = Icons[0].FragmentData.character_id;
        }
        else if (Icons == null || Icons.Count <= 0
            || !Datas.Exists(x => { return x.character_id == inCharacterId; }))
        {
            inCharacterId = 0;
        }

        FocusIcon = GetIcon(inCharacterId);
        FocusCharacterId = inCharacterId;
        if (Icons != null)
        {
            foreach (CharacterFragmentIcon icon in Icons)
            {
                icon.SetFocus(icon == FocusIcon);
            }
        }

        if (FocusIcon != null && inAutoScrollTo)
            ScrollToIcon(FocusIcon);

        // The listener is called even when FocusIcon is null, so it must handle a null icon.
        if (OnFocusNotify != null)
            OnFocusNotify(FocusIcon);
        return FocusIcon;
    }

    public CharacterFragmentIcon GetIcon(int inCharacterId)
    {
        if (Icons == null || Icons.Count == 0)
            return null;
        // Matches on DataId, while SetFocus checks ids against character_id.
        return Icons.Find(x => { return x.FragmentData.DataId == inCharacterId; });
    }

    public void OnSortClicked(SortOption inSortOption, ESortDirection inSortDir)
    {
        Container.SortChilds<CharacterFragmentIcon, CharacterFragmentData>(inSortOption, inSortDir);
    }

    public void OnIconClicked(CharacterFragmentIcon inIcon)
    {
        if(inIcon == null || inIcon.FragmentData ==null)
            return;
        UIAudioHelper.Play(eAudioType.Select);
        SetFocus(inIcon.FragmentData.DataId);
    }

    public void ScrollToIcon(CharacterFragmentIcon inIcon)
    {
        if (ScrollRect == null || inIcon == null || Container == null)
            return;

        GridLayoutGroup layoutGroup = Container.GetComponent<GridLayoutGroup>();
        if (layoutGroup == null)
            return;

        int total = Icons.Count;
        int column = 1;
        int row = 1;

        switch (layoutGroup.constraint)
        {
            case GridLayoutGroup.Constraint.FixedColumnCount:
                column = Mathf.Clamp(layoutGroup.constraintCount, 1, int.MaxValue);
                // Rows are estimated from total/column minus one and clamped to at least 1. For
                // example, 10 icons in 3 columns gives 4 - 1 = 3. The result is only used to scale
                // the normalized scroll position.
                row = Mathf.Clamp(Mathf.CeilToInt((float)total / column) - 1, 1, int.MaxValue);
                break;
            case GridLayoutGroup.Constraint.FixedRowCount:
                row = Mathf.Clamp(layoutGroup.constraintCount - 1, 1, int.MaxValue);
                column = Mathf.Clamp(Mathf.CeilToInt((float)total / Mathf.Max(layoutGroup.constraintCount, 1)), 1, int.MaxValue);
                break;
            case GridLayoutGroup.Constraint.Flexible:
            default:
                return;
        }

        // For example, icon index 7 with 3 columns and 10 icons gives column 1 and row 2, so
        // horizontal is 1/3 ≈ 0.33 and vertical is 1 - 2/3 ≈ 0.33, with the row count estimated at
        // 3.
        int inConstraintIndex = inIcon.IconIndex % column;
        int inVerticalIndex = inIcon.IconIndex / column;

        ScrollRect.horizontalNormalizedPosition = Mathf.Clamp((float)inConstraintIndex / column, 0, 1);
        ScrollRect.verticalNormalizedPosition = Mathf.Clamp(1 - (float)inVerticalIndex / row, 0, 1);
    }
}
