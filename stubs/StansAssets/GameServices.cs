// Stand-in for Stan's Assets game services (Ultimate Mobile, Google Play): a local player that connects and disconnects; scores are recorded.
using System;
using System.Collections.Generic;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance ??= new T(); }
        }
    }
}

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTING,
    CONNECTED,
    DISCONNECTED
}

public class GooglePlayResult
{
    public bool IsSucceeded { get; }
    public string Message { get; }

    public GooglePlayResult(bool isSucceeded, string message = "")
    {
        IsSucceeded = isSucceeded;
        Message = message;
    }
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; }

    public GooglePlayConnectionResult(bool isSuccess)
    {
        IsSuccess = isSuccess;
    }
}

// The signed-in player: shared by the Google Play connection and the Ultimate Mobile game service manager.
public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public void Connect()
    {
        if (State == GPConnectionState.STATE_CONNECTED)
        {
            return;
        }
        // Connecting succeeds at once here, and both events fire before Connect returns; the real
        // service signs in asynchronously and can fail.
        State = GPConnectionState.STATE_CONNECTED;
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult(true));
        UM_GameServiceManager.RaiseConnectionStateChanged(UM_ConnectionState.CONNECTED);
    }

    public void Disconnect()
    {
        if (State != GPConnectionState.STATE_CONNECTED)
        {
            return;
        }
        State = GPConnectionState.STATE_DISCONNECTED;
        UM_GameServiceManager.RaiseConnectionStateChanged(UM_ConnectionState.DISCONNECTED);
    }
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public static event Action<UM_ConnectionState> OnConnectionStateChnaged;

    // Not Ultimate Mobile API: the scores submitted while connected, in order.
    public readonly List<(string LeaderboardId, long Score)> SubmittedScores = new List<(string LeaderboardId, long Score)>();

    public bool IsConnected
    {
        get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; }
    }

    public void Connect()
    {
        GooglePlayConnection.Instance.Connect();
    }

    public void Disconnect()
    {
        GooglePlayConnection.Instance.Disconnect();
    }

    public void SubmitScore(string leaderboardId, long score, long context)
    {
        if (IsConnected)
        {
            SubmittedScores.Add((leaderboardId, score));
        }
    }

    // Not Ultimate Mobile API: the last game services screen the game asked for.
    public string ShownUI { get; private set; }

    /// <summary>
    /// Only records the request; the plugin opens the platform's leaderboard screen.
    /// </summary>
    public void ShowLeaderBoardUI(string leaderboardId)
    {
        ShownUI = "Leaderboard " + leaderboardId;
    }

    public void ShowAchievementsUI()
    {
        ShownUI = "Achievements";
    }

    internal static void RaiseConnectionStateChanged(UM_ConnectionState state)
    {
        OnConnectionStateChnaged?.Invoke(state);
    }
}
