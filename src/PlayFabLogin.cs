/*
 * Logs the player into PlayFab with a custom ID kept in PlayerPrefs. With no stored ID,
 * TryRandomID makes a 16-digit candidate and asks PlayFab to create an account. On success the
 * candidate and the PlayFab ID are saved, and if creation fails a new candidate is tried. With a
 * stored ID it simply logs in.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels; 
using System;
using System.Security.Cryptography;

public class PlayFabLogin : MonoBehaviour
{
    string m_CandidateID;
    public void Start()
    {
        if(PlayerPrefs.HasKey("CustomID") == false) 
        {
            TryRandomID();
        }
        else
        {
            var request = new LoginWithCustomIDRequest { CustomId = PlayerPrefs.GetString("CustomID") }; 
            PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
        }
    }

    private void OnLoginSuccess(LoginResult result)
    {
        if(result.NewlyCreated == true)
        {
            // m_CandidateID is set only by TryRandomID, so this path saves the ID that created the
            // account.
            PlayerPrefs.SetString("CustomID", m_CandidateID);
            PlayerPrefs.SetString("PlayFabID", result.PlayFabId);

            Debug.Log("New Account created with PlayFabID: " + PlayerPrefs.GetString("PlayFabID"));
        }
        else
        {
            Debug.Log("Logged into existing account with ID: " + PlayerPrefs.GetString("PlayFabID"));
        }
    }

    private void OnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }

    private void OnCreateAccountFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with creating the account");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());

        // Each failure retries with a fresh candidate, and there is no limit on the number of
        // attempts.
        TryRandomID();
    }

    void TryRandomID()
    {
        m_CandidateID = SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString() + SecureRange(1111, 9999).ToString();

        var request = new LoginWithCustomIDRequest { CustomId = m_CandidateID, CreateAccount = true };

        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnCreateAccountFailure);
    }

    static int SecureRange(int min, int max)
    {
        byte[] bytes = new byte[4];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        uint value = BitConverter.ToUInt32(bytes, 0);
        // Four random bytes form an unsigned value that is reduced modulo max - min, so results
        // run from min to max - 1, here 1111 to 9998. Four such numbers joined make a 16-digit ID.
        return min + (int)(value % (uint)(max - min));
    }
}
