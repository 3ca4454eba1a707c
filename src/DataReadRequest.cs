using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 읽어야 하는 데이터파일에 대한 정보를 제공하는 기반 객체.
/// </summary>
public class DataReadRequest
{
    /// <summary>
    /// 읽어야 하는 데이터가 들어있는 파일명. 해당 파일을 읽는 요청을 채울 때, 식별을 위해 사용한다.
    /// </summary>
    public string DataName;
    
    /// <summary>
    /// 데이터파일을 읽었을 때, 파일 내용을 처리해야 하는 Action.
    /// </summary>
    public System.Action<TextAsset> FileReader;

    /// <summary>
    /// 생성자
    /// </summary>
    /// <param name="inDataName">읽어야 하는 데이터가 들어있는 파일명</param>
    /// <param name="inFileReader">데이터파일을 읽었을 때, 파일 내용을 처리해야 하는 Action</param>
    public DataReadRequest( string inDataName, System.Action<TextAsset> inFileReader )
    {
        DataName = inDataName;
        FileReader = inFileReader;
    }

	public virtual string GetAssetName(){
		return DataName;
	}
}

/// <summary>
/// DynamicDataManager를 통해 DB 테이블에서 받아온 데이터를 임시 저장해두고 필요할 때 사용할 수 있게 함.
/// </summary>
/// <typeparam name="T">DB 테이블과 1:1대응되는 *Json 클래스</typeparam>
public class AutoDataReadRequest<T> : DataReadRequest
{
    /// <summary>
    /// Receives the parsed list, or an empty list when the asset is missing or blank, so callers
    /// never have to handle a null asset.
    /// </summary>
    protected System.Action<List<T>> _onFinished;       /// 데이터 로딩 완료 후 불릴 Action.

    /// <summary>
    /// 생성자
    /// </summary>
    /// <param name="inDataName">읽어야 하는 데이터가 들어있는 파일명</param>
    /// <param name="inOnFinished">데이터 로딩 완료 후 불릴 Action</param>
    public AutoDataReadRequest( string inDataName, System.Action<List<T>> inOnFinished )
        : base( inDataName, null )
    {
        // The base constructor is given null, and this hook is set right after it, so FileReader
        // is always this type's own deserializer.
        FileReader = DeserializeFile;
        _onFinished = inOnFinished;
    }

    /// <summary>
    /// 파일치환
    /// </summary>
    /// <param name="inAsset">파일치환할 객체</param>
    public void DeserializeFile( TextAsset inAsset )
    {
        // A null asset or empty text finishes with an empty list instead of failing, so a missing
        // table loads as zero rows.
        if ( inAsset == null || string.IsNullOrEmpty( inAsset.text ) )
        {
            if ( _onFinished != null )
                _onFinished( new List<T>() );
            return;
        }

        // The asset text is decrypted into JSON first. JsonUtility needs the ListData wrapper
        // because it cannot parse a top-level array, and T must be serializable by JsonUtility.
        string jsonText = valvatecCryptography.BinaryToObject( inAsset.text ).ToString();
        ListData<T> convertData = JsonUtility.FromJson<ListData<T>>( jsonText );

        if ( _onFinished != null )
            _onFinished( convertData.Datas );
    }
}

/// <summary>
/// DynamicDataManager를 통해 DB 테이블에서 받아온 데이터를 임시 저장해두고 필요할 때 사용할 수 있게 함.( 배열 )
/// </summary>
/// <typeparam name="T">DB 테이블과 1:1대응되는 *Json 클래스</typeparam>
public class ListData<T>
{
    /// <summary>
    /// JSON에서 container에 해당하는 List<T> 타입의 List Datas
    /// </summary>
    public List<T> Datas;

    /// <summary>
    /// Constructor
    /// </summary>
    public ListData()
    {
        Datas = new List<T>();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inDatas">적용할 데이터</param>
    public ListData( List<T> inDatas )
    {
        Datas = inDatas;
    }
}

/// <summary>
/// DynamicDataManager를 통해 DB 테이블에서 받아온 데이터를 임시 저장해두고 필요할 때 사용할 수 있게 함.( Dic )
/// </summary>
public class DicData<T1, T2>
{
    /// <summary>
    /// JSON에서 container에 해당하는 Dictionary<T1, T2> 타입의 Dictionary Datas
    /// </summary>
    public Dictionary<T1, T2> Datas;

    /// <summary>
    /// Constructor
    /// </summary>
    public DicData()
    {
        Datas = new Dictionary<T1, T2>();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="inDatas">적용할 데이터</param>
    public DicData( Dictionary<T1, T2> inDatas )
    {
        Datas = inDatas;
    }
}

/// <summary>
/// LocalizeDataReader
/// </summary>
public class LocalizeDataReader
{
    /// <summary>
    /// Unlike AutoDataReadRequest, a null asset is not checked here and throws when its text is
    /// read.
    /// </summary>
    public LocalizeDataReader( TextAsset inText )
    {
        Datas = new System.Collections.Generic.Dictionary<string, baseLocalMessage>();

        string jsonText = valvatecCryptography.BinaryToObject( inText.text ).ToString();
        ListData<baseLocalMessage> convertData = JsonUtility.FromJson<ListData<baseLocalMessage>>( jsonText );

        foreach (baseLocalMessage iter in convertData.Datas)
        {
            // Entries with no key are skipped, since they could never be looked up.
            if (string.IsNullOrEmpty( iter.ItsKey ))
                continue;

            // The indexer is used instead of Add, so a duplicate key keeps the last entry rather
            // than throwing. With keys "a", "a", "b", the second "a" wins and the map holds 2
            // entries.
            Datas[iter.ItsKey] = iter;
        }
    }

    public System.Collections.Generic.Dictionary<string, baseLocalMessage> Datas { get; protected set; }

    /// <summary>
    /// An unknown key returns null rather than throwing. A null key throws from TryGetValue.
    /// </summary>
    public baseLocalMessage GetMessage(string inKey)
    {
        baseLocalMessage retVal;
        Datas.TryGetValue( inKey, out retVal );
        return retVal;
    }
}
