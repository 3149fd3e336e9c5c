// Stand-in for the Trialpay offer wall plugin: offline, logs every call. No interstitial touchpoint is ever available.
// The offer wall plays a local account that completes one offer worth OFFER_CURRENCY to the balance and closes on the
// next frame: "offerwall_close" is sent through UnitySendMessage to the object and method the game registered, and
// withdrawBalance then hands the balance over (and empties it).
using System;
using System.Collections;
using System.Collections.Generic;

public interface ITrialpayIntegration
{
    void setSid(string sid);
    void registerVic(string touchpointName, string vic);
    void registerUnitySendMessage(string gameObjectName, string methodName);
    void openOfferwallForTouchpoint(string touchpointName);
    bool isAvailable(string touchpointName);
    void openForTouchpoint(string touchpointName);
    int withdrawBalance(string touchpointName);
}

public static class TrialpayIntegration
{
    private static ITrialpayIntegration m_instance;

    public static ITrialpayIntegration getInstance()
    {
        if (m_instance == null)
            m_instance = new OfflineTrialpay();
        return m_instance;
    }

    private class OfflineTrialpay : ITrialpayIntegration
    {
        // The currency the local offer earns.
        private const int OFFER_CURRENCY = 5;

        private int m_balance;
        private string m_gameObjectName;
        private string m_methodName;

        public void setSid(string sid)
        {
            Log("setSid " + sid);
        }

        public void registerVic(string touchpointName, string vic)
        {
            Log("registerVic " + touchpointName + " " + vic);
        }

        public void registerUnitySendMessage(string gameObjectName, string methodName)
        {
            Log("registerUnitySendMessage " + gameObjectName + "." + methodName);
            m_gameObjectName = gameObjectName;
            m_methodName = methodName;
        }

        public void openOfferwallForTouchpoint(string touchpointName)
        {
            Log("openOfferwallForTouchpoint " + touchpointName + ": the local offer completes, " + OFFER_CURRENCY + " to the balance");
            m_balance += OFFER_CURRENCY;
            UnityEngine.Engine.Post(() => SendToGame("offerwall_close"));
        }

        public bool isAvailable(string touchpointName)
        {
            Log("isAvailable " + touchpointName + " -> False");
            return false;
        }

        public void openForTouchpoint(string touchpointName)
        {
            Log("openForTouchpoint " + touchpointName + " (nothing offline)");
        }

        public int withdrawBalance(string touchpointName)
        {
            int balance = m_balance;
            m_balance = 0;
            Log("withdrawBalance " + touchpointName + " -> " + balance);
            return balance;
        }

        // UnitySendMessage: the named method is called on the GameObject of the registered name.
        private void SendToGame(string message)
        {
            if (m_gameObjectName == null)
            {
                Log(message + " not sent: no UnitySendMessage target registered");
                return;
            }

            UnityEngine.GameObject target = UnityEngine.GameObject.Find(m_gameObjectName);
            if (target == null)
            {
                Log(message + " not sent: no GameObject " + m_gameObjectName);
                return;
            }

            Log("-> " + m_gameObjectName + "." + m_methodName + " " + message);
            target.SendMessage(m_methodName, message);
        }
    }

    private static void Log(string message)
    {
        UnityEngine.Debug.Log("[Trialpay] " + message);
    }
}
