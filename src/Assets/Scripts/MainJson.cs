/*
 * Loads a JSON document from the OnlineJson address, hands its "xcx" list to ADControl.setWX and
 * tells subscribers through the Callback event. GetJson starts a load only from NONE or FAIL;
 * while LOADING it does nothing, and subscribers are told when the load ends. Success, error and
 * timeout all end in onOnlineJsonDone, so state always leaves LOADING. OnlineJson must be set
 * before the first GetJson, and subscribers should add their handler before calling GetJson so a
 * replayed or finished result reaches them.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainJson
{

    private static MainJson dj = new MainJson();

    private GameObject djControl;

    private MainJson downJsonInterface;

    private State state = State.NONE;

    private string filesdir = string.Empty;

    private string onlineJson = string.Empty;

    private string onlineJsonData = string.Empty;

    /// <summary>
    /// Callers get only the state; on SUCCESS the parsed list is read from ADControl.
    /// </summary>
    public delegate void callback(State s);

    public event callback Callback;

    private MainJson()
    {

    }

    public static MainJson getInstance()
    {

        return dj;

    }

    public void init()
    {

        state = State.LOADING;

        Ucss.UCSS.HTTP.GetUTF8String(getInstance().OnlineJson, new Ucss.EventHandlerHTTPUTF8String((string str, string transactionId) => {

            onlineJsonData = str;

            onOnlineJsonDone();

        }), new Ucss.EventHandlerServiceError((string error, string transactionId) => {

            onlineJsonData = string.Empty;

            onOnlineJsonDone();

        }), new Ucss.EventHandlerServiceTimeOut((string transactionId) => {

            onlineJsonData = string.Empty;

            onOnlineJsonDone();

        }), 5);

    }

    public void GetJson()
    {

        if (state == State.FAIL || state == State.NONE)
        {

            init();

        }
        else if (state == State.SUCCESS && Callback != null && !onlineJsonData.Equals(string.Empty))
        {

            Callback(state);

        }

    }

    public string FilesDir
    {

        get
        {

            return filesdir;

        }

        // Outside Android the given value is ignored and Application.persistentDataPath is stored
        // instead.
        set
        {

            if (Application.platform == RuntimePlatform.Android)
            {

                filesdir = value;

            }
            else
            {

                filesdir = Application.persistentDataPath;

            }

        }

    }

    public string OnlineJson
    {

        get
        {

            return onlineJson;

        }

        set
        {

            onlineJson = value;

        }

    }

    private void onOnlineJsonDone()
    {

        // Error and timeout both set the data to empty, so they and an empty reply all end as FAIL
        // without firing Callback, allowing a later GetJson to retry.
        if (onlineJsonData.Equals(string.Empty))
        {

            state = State.FAIL;

            return;

        }

        try
        {

            MyJson.JsonNode_Object jsonObject = MyJson.MyJson.Parse(onlineJsonData) as MyJson.JsonNode_Object;

            IDictionary<string, MyJson.IJsonNode> dict = jsonObject.asDict();

            IList<MyJson.IJsonNode> list = dict["xcx"].AsList();

            ADControl.getInstance().setWX(list);

            state = State.SUCCESS;

            if (Callback != null)
            {

                Callback(state);

            }

        }
        catch (System.Exception)
        {
            state = State.FAIL;
        }

    }

}
