/*
 * Sort control for a list screen. Initial loads the preset list and the saved choice and direction
 * for an ESortType, and fills an optional dropdown with localized preset names. The cycle button,
 * the dropdown and the two direction buttons each update the state, save it through SortHelper,
 * and call OnSortCallback with the current option and direction. The caller performs the actual
 * sort inside that callback.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UGui
{
    /// <summary>
    ///     Sort
    /// </summary>
    public class SortUI : MonoBehaviour
    {
        // Vars
        public List<SortOption> SortOptions { get; protected set; }

        /// <summary>
        /// Also serves as the PlayerPrefs key source for the saved kind and direction.
        /// </summary>
        public ESortType SortType { get; protected set; }

        /// <summary>
        /// The Asc and Desc buttons show this value; only one of them is visible when it is Asc or
        /// Desc.
        /// </summary>
        public ESortDirection SortDir { get; protected set; }

        public Text TextSortName;

        public Button ButtonSort;

        public Button ButtonAsc;

        public Button ButtonDesc;

        /// <summary>
        /// Receives the current option and direction each time DoSort runs; nothing is sorted when
        /// it is unset.
        /// </summary>
        public Action<SortOption, ESortDirection> OnSortCallback;

        public Dropdown SortDropdown;

        /// <summary>
        ///     Initial sorter
        /// </summary>
        /// <param name="inType">Sort type</param>
        /// <param name="inDefaultKind">Default kind</param>
        public void Initial(ESortType inType, int inDefaultKind = -1)
        {
            // Type, options and direction are set before SortKind, because the SortKind setter
            // reads CurrentOption to update the caption.
            this.SortType = inType;
            this.SortOptions = SortHelper.GetSortOptions(inType);
            this.SortDir = (ESortDirection)SortHelper.GetSortDir(inType);
            this.RefreshDirection();
            // With one or zero presets there is nothing to cycle through, so the button is hidden.
            if (this.SortOptions == null || this.SortOptions.Count <= 1)
            {
                UIHelper.SetActive(this.ButtonSort, false);
                this.SortKind = 0;
            }
            else
            {
                UIHelper.SetActive(this.ButtonSort, true);
                // A given default wraps into range: 7 with 3 options gives 1. A saved kind is used
                // as stored, and CurrentOption falls back to an empty option when it is too large.
                this.SortKind = (inDefaultKind < 0) ? SortHelper.GetSortKind(inType) : (inDefaultKind % this.SortOptions.Count);

                if (this.SortDropdown != null)
                {
                    this.SortDropdown.ClearOptions();
                    foreach (SortOption _option in this.SortOptions)
                    {
                        this.SortDropdown.options.Add(new Dropdown.OptionData(LocalizeManager.Instance.GetMessage(_option.Name)));
                    }
                    this.SortDropdown.RefreshShownValue();
                    // Set after the options are filled so the dropdown shows the label at that
                    // index.
                    this.SortDropdown.value = this.SortKind;
                }
            }
            this.TextSortName.text = this.SortCaption;
        }

        public string SortCaption
        {
            // Uses the empty fallback option's name when the kind is out of range.
            get { return LocalizeManager.Instance.GetMessage(this.CurrentOption.Name); }
        }

        // Current sort option
        public SortOption CurrentOption
        {
            get
            {
                // An index at or past the end yields a new empty SortOption rather than throwing.
                if (this.SortOptions == null || this.SortKind >= this.SortOptions.Count)
                {
                    return new SortOption();
                }
                return this.SortOptions[this.SortKind];
            }
        }
        // Private vars
        private int _sortKind;

        public int SortKind
        {
            get
            {
                return this._sortKind;
            }
            set
            {
                // Each assignment also rewrites the caption, so the label always follows the kind.
                this._sortKind = value;
                UIHelper.SetText(this.TextSortName, this.SortCaption);
            }
        }

        // Methods
        /// <summary>
        ///     Execute sort
        /// </summary>
        public void DoSort()
        {
            if (this.OnSortCallback != null)
            {
                this.OnSortCallback(this.CurrentOption, this.SortDir);
            }
        }

        /// <summary>
        ///     Click sort button
        /// </summary>
        public void OnSortButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            // Cycles through the presets: with 3 options, kind 2 becomes 3 and then 3 % 3 = 0. The
            // button is shown only when there are at least two options.
            this.SortKind = (++this._sortKind) % this.SortOptions.Count;
            // Saved before sorting, so the choice persists even if the callback fails.
            SortHelper.SetSortKind(this.SortType, this.SortKind);
            this.DoSort();
        }

        /// <summary>
        ///     Click on dropdown select menu
        /// </summary>
        /// <param name="inIndex"></param>
        public void OnDropdownValueChange(int inIndex)
        {
            // The dropdown index is used directly as the preset index.
            this.SortKind = inIndex;
            SortHelper.SetSortKind(this.SortType, this.SortKind);
            this.DoSort();
        }

        public void OnSortButtonAscClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            // The Asc button is visible only while sorting ascending, so clicking it switches to
            // descending. The callback runs with the new direction before it is saved and the
            // buttons are swapped.
            this.SortDir = ESortDirection.Desc;
            this.DoSort();
            SortHelper.SetSOrtDir(this.SortType, this.SortDir);
            this.RefreshDirection();
        }

        public void OnSortButtonDescClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            // Mirror of the Asc handler: switches from descending to ascending.
            this.SortDir = ESortDirection.Asc;
            this.DoSort();
            SortHelper.SetSOrtDir(this.SortType, this.SortDir);
            this.RefreshDirection();
        }


        protected void RefreshDirection()
        {
            // If the saved direction is neither Asc nor Desc, both buttons are hidden.
            UIHelper.SetActive(this.ButtonAsc, (this.SortDir == ESortDirection.Asc));
            UIHelper.SetActive(this.ButtonDesc, (this.SortDir == ESortDirection.Desc));
        }
    }
}
