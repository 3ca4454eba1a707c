using System;
using UnityEngine;

namespace Iap
{
    [Serializable]
    public class IapSetting : ScriptableObject
    {
        static IapSetting _instance = null;
        public static IapSetting Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load("IapSetting") as IapSetting;
                    if (_instance != null)
                    {
                        return _instance;
                    }

                    _instance = ScriptableObject.CreateInstance<IapSetting>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 安卓支付方案
        /// </summary>
        [SerializeField]
        EAndroidIapType _androidIapType;
        public EAndroidIapType AndoridIapType
        {
            get { return _androidIapType; }
            set { _androidIapType = value; DirtyEditor(); }
        }

        /// <summary>
        /// 通路
        /// </summary>
        [SerializeField]
        string _molChannel;
        public string MolChannel
        {
            get { return _molChannel; }
            set { _molChannel = value; DirtyEditor(); }
        }

        /// <summary>
        /// 沙盒模式
        /// </summary>
        [SerializeField]
        bool _molSandboxMode;
        public bool MolSandboxMode
        {
            get { return _molSandboxMode; }
            set { _molSandboxMode = value; DirtyEditor(); }
        }

        /// <summary>
        /// 遊戲代碼
        /// </summary>
        [SerializeField]
        string _molApplicationCode;
        public string MolApplicationCode
        {
            get { return _molApplicationCode; }
            set { _molApplicationCode = value; DirtyEditor(); }
        }

        /// <summary>
        /// MOL 密鑰
        /// </summary>
        [SerializeField]
        string _molSecretKey;
        public string MolSecretKey
        {
            get { return _molSecretKey; }
            set { _molSecretKey = value; DirtyEditor(); }
        }

        /// <summary>
        /// 幣別(商品標價)
        /// </summary>
        [SerializeField]
        EMolCurrencyCode _molCurrencyCode;
        public EMolCurrencyCode MOlCurrencyCode
        {
            get { return _molCurrencyCode; }
            set { _molCurrencyCode = value; DirtyEditor(); }
        }

        public void DirtyEditor()
        {
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(this);
#endif
        }
    }
}
