/*
 * Sends Escape and A key presses, both as Escape, to the game object stored in the keyMonitor
 * singleton, which receives them as an onKeyCode message. Keys are dropped while LockScreen is
 * locking or when no receiver is set.
 */
using UnityEngine;

public class ItselfKeyMonitor : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        DontDestroyOnLoad(this);

    }

    // Update is called once per frame
    void Update()
    {

        if (!LockScreen.getInstance().isLocking())
        {

            // A is sent as Escape too, so both keys reach the receiver's same handler.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.A))
            {
                keyMonitor.getInstance().receiverKeyCode(KeyCode.Escape);
            }
        }
    }

}

public class keyMonitor
{

    private static keyMonitor km = new keyMonitor();

    private GameObject currentReceiver;

    private keyMonitor()
    {

    }

    public static keyMonitor getInstance()
    {

        return km;

    }

    public void receiverKeyCode(KeyCode kc)
    {

        if (kc == KeyCode.Escape)
        {

            // Unity's GameObject truth test also fails for a destroyed object, so a receiver left
            // over from an unloaded scene gets nothing.
            if (currentReceiver)
            {

                currentReceiver.SendMessage("onKeyCode", kc);

            }

        }

    }

    public GameObject CurrentReceiver
    {

        get
        {

            return currentReceiver;

        }

        set
        {

            currentReceiver = value;

        }

    }

}
