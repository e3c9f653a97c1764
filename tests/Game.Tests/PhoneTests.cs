/*
 * Exercises Native and EL_PurchaseManager, with their answers shaped by Engine.Settings and the
 * Phone.Paid flag. Facebook and Twitter calls take a target GameObject and answer on a later frame
 * by sending Facebook_Callback or Twitter_Callback to it, which the Receiver logs. Start resets
 * the engine and creates the Native object these calls use. Purchase tests hook the manager's
 * static events through BuyTwice, which unsubscribes in a finally block, and check the events
 * raised and the ELPA_Payload counter. The last test runs the same billing through a Session and
 * the Products class.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The phone behind AndroidJNI: Native's services, Facebook sign-in, billing.</summary>
public class PhoneTests
{
    /// <summary>Reads the Facebook and Twitter answers as the menus do.</summary>
    private class Receiver : MonoBehaviour
    {
        /// <summary>
        /// Tests compare the full list, so both the order and the number of answers matter.
        /// </summary>
        public readonly List<string> Got = new List<string>();

        /// <summary>
        /// Splits on the answer's prefix: "GetUser" is followed by a JSON object, "GetFriends" by
        /// one whose "data" is a list of objects with an "id", and anything else is a bare status
        /// word such as Complete or Error.
        /// </summary>
        private void Facebook_Callback(string iParameter)
        {
            if (iParameter.IndexOf("GetUser") == 0)
            {
                EL_JSONParameters p = new EL_JSONParameters();
                // The prefix is cut off first so that only the JSON text reaches SetParameters.
                p.SetParameters(iParameter.Substring("GetUser".Length));
                Got.Add("user " + p.GetString("id"));
            }
            else if (iParameter.IndexOf("GetFriends") == 0)
            {
                EL_JSONParameters p = new EL_JSONParameters();
                p.SetParameters(iParameter.Substring("GetFriends".Length));
                List<string> ids = new List<string>();
                // The casts follow the shapes EL_JSONParameters returns: List<object> for arrays
                // and Dictionary<string, object> for objects.
                foreach (object o in (List<object>)p.Get("data")) ids.Add((string)((Dictionary<string, object>)o)["id"]);
                Got.Add("friends " + string.Join(",", ids));
            }
            else
            {
                Got.Add("Facebook_Invite_" + iParameter);
            }
        }

        private void Twitter_Callback(string iParameter) { Got.Add("Twitter_Invite_" + iParameter); }
    }

    /// <summary>
    /// Native is created before the receiver; the first test writes its Facebook settings before
    /// calling this.
    /// </summary>
    private static Receiver Start()
    {
        Play.Fresh();
        new GameObject("Native").AddComponent<Native>();
        return new GameObject("Menu").AddComponent<Receiver>();
    }

    [Fact]
    public void FacebookAnswersTheUserAndFriendsOfTheSettings()
    {
        // With these keys Native reports a logged-in user: GetUser answers id 100001, and
        // GetFriends answers the listed ids, which the receiver logs without the space.
        Engine.Settings["facebook-id"] = "100001";
        Engine.Settings["facebook-friends"] = "200002, 200003";
        // The finally block removes both keys, so later tests see no Facebook user.
        try
        {
            Receiver menu = Start();
            Assert.True(Native.IsInitialize());
            // Two calls give two different ids.
            Assert.NotEqual(Native.CreateUUID(), Native.CreateUUID());
            Assert.True(Native.Facebook_IsLoggedIn());
            Native.Facebook_GetUser(menu.gameObject);
            // Answers are not delivered during the call; the log stays empty until a frame passes.
            Assert.Empty(menu.Got);
            Engine.Frame();
            Native.Facebook_GetFriends(menu.gameObject);
            Engine.Frame();
            // Wall posts and tweets answer "Complete", which falls to the receiver's status
            // branch.
            Native.Facebook_WallPost(menu.gameObject, "hello", "");
            Engine.Frame();
            Native.Twitter_Tweets(menu.gameObject, "hello", "");
            Engine.Frame();
            Assert.Equal(new[] { "user 100001", "friends 200002,200003", "Facebook_Invite_Complete", "Twitter_Invite_Complete" }, menu.Got);
            Assert.Empty(Engine.Errors);
        }
        finally
        {
            Engine.Settings.Remove("facebook-id");
            Engine.Settings.Remove("facebook-friends");
        }
    }

    [Fact]
    public void FacebookWithoutSettingsAnswersAnError()
    {
        Receiver menu = Start();
        // With no settings there is no logged-in user, and both requests answer "Error" instead of
        // JSON.
        Assert.False(Native.Facebook_IsLoggedIn());
        Native.Facebook_GetUser(menu.gameObject);
        Engine.Frame();
        Native.Facebook_GetFriends(menu.gameObject);
        Engine.Frame();
        Assert.Equal(new[] { "Facebook_Invite_Error", "Facebook_Invite_Error" }, menu.Got);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Static so the static handlers can reach it; each BuyTwice call starts a new list.
    /// </summary>
    private static List<string> sEvents;
    private static void Succeeded(string iProductID) { sEvents.Add("Succeeded " + iProductID); }
    private static void Cancelled(string iProductID) { sEvents.Add("Cancelled " + iProductID); }
    private static void Failed(string iProductID) { sEvents.Add("Failed " + iProductID); }

    /// <summary>Buys coin_01 twice (then runs after) and returns the events raised.</summary>
    private static List<string> BuyTwice(System.Action<GameObject> after = null)
    {
        // The handlers go onto static events, so the finally block removes them; otherwise they
        // would pile up across tests and keep writing into an old list.
        sEvents = new List<string>();
        EL_PurchaseManager.PurchaseSucceededEvent += Succeeded;
        EL_PurchaseManager.PurchaseCancelledEvent += Cancelled;
        EL_PurchaseManager.PurchaseFailedEvent += Failed;
        try
        {
            EL_PurchaseManager manager = new GameObject("EL_PurchaseManager").AddComponent<EL_PurchaseManager>();
            // Enable, begin registration, register the consumable, then wait a frame for
            // IsPurchase before ending registration; each step must return true.
            manager.SetEnable(true);
            Assert.True(manager.RegisterProductBegin());
            Assert.True(manager.RegisterProduct_Consumable("coin_01"));
            Engine.Frame();
            Assert.True(manager.IsPurchase());
            Assert.True(manager.RegisterProductEnd());
            Engine.Frame();
            // Each round: a request starts a process, a second request while it runs is refused,
            // and one frame ends it.
            for (int i = 0; i < 2; i++)
            {
                Assert.True(manager.RequestPurchase("coin_01"));
                Assert.True(manager.IsPurchasingProcess());
                Assert.False(manager.RequestPurchase("coin_01"));
                Engine.Frame();
                Assert.False(manager.IsPurchasingProcess());
            }
            // After 125 seconds of engine time, and after the optional action, ELPA_Payload must
            // read 2, one per accepted request.
            Engine.Seconds(125f);
            // The action runs before the checks, so a message it sends is handled before the
            // events are returned.
            if (after != null) after(manager.gameObject);
            Assert.Equal(2, PlayerPrefs.GetInt("ELPA_Payload", 0));
            Assert.Empty(Engine.Errors);
            return sEvents;
        }
        finally
        {
            EL_PurchaseManager.PurchaseSucceededEvent -= Succeeded;
            EL_PurchaseManager.PurchaseCancelledEvent -= Cancelled;
            EL_PurchaseManager.PurchaseFailedEvent -= Failed;
        }
    }

    [Fact]
    public void APurchaseEndsCancelledAndGrantsNothing()
    {
        Play.Fresh();
        // Without Phone.Paid, both requests end in a Cancelled event and neither succeeds.
        Assert.Equal(new[] { "Cancelled coin_01", "Cancelled coin_01" }, BuyTwice());
    }

    [Fact]
    public void PaidOnlyFromTheTestsGrantsEachPurchaseOnce()
    {
        Play.Fresh();
        // Phone.Paid makes the purchases succeed.
        Phone.Paid = true;
        // The phone reports the second purchase again: the record of payloads keeps it from a second grant.
        List<string> events = BuyTwice(go => go.SendMessage("OnPurchaseStateChange",
            "{\"PurchaseState\":\"PURCHASED\",\"ProductID\":\"coin_01\",\"DeveloperPayload\":\"1\"}"));
        Assert.Equal(new[] { "Succeeded coin_01", "Succeeded coin_01" }, events);
        // Play.Fresh clears Phone.Paid, so the flag cannot reach later tests.
        Play.Fresh();
        Assert.False(Phone.Paid);
    }

    [Fact]
    public void ProductPurchaseIsCancelledUnlessATestPaysAndThenGrantsOnce()
    {
        // The Session runs on its own new prefs file, and Run takes text commands such as frames,
        // tap and wait.
        Session s = new Session(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "phone-" + System.Guid.NewGuid().ToString("N") + ".prefs"));
        s.Run("frames 2");
        Assert.True(Products.IsPurchase());
        Assert.True(Products.RequestPurchase("coins_01"));
        s.Run("frames 10");
        // A cancelled purchase grants no money, and the shown dialog carries the Cancelled message
        // with the name "1000 Coins".
        Assert.Equal(0, Player.GetInstance().GetMoney());
        Assert.Contains(string.Format(GameStrings.GetString("Products_PurchaseMessage_Cancelled"), "1000 Coins"), Session.Show());
        // The message dialog is closed with OK before the paid attempt.
        s.Run("tap OK");
        s.Run("frames 10");
        Phone.Paid = true;
        Assert.True(Products.RequestPurchase("coins_01"));
        // After 130 seconds the paid purchase has granted the 1000 money and shown the Succeeded
        // message.
        s.Run("wait 130");
        Assert.Equal(1000, Player.GetInstance().GetMoney());
        Assert.Contains(string.Format(GameStrings.GetString("Products_PurchaseMessage_Succeeded"), "1000 Coins"), Session.Show());
        Assert.Empty(Engine.Errors);
    }
}
