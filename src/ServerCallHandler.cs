/*
 * Sends the purchase data and signature as a form POST to ServerURL plus VerifyPurchasePath, then
 * reports the outcome through one callback. A transport error gives NetworkError with the error
 * text and a null product id; otherwise the reply's JSON fields are passed on.
 */
using System;
using System.Collections;
using UnityEngine;

public class ServerCallHandler
{
    [Serializable]
    public class VerifyResponse
    {
        public ServerConstants.ResponceStatusCodes status;
        public string message;
        public string productId;
    }

    // Posts the purchase to the server to verify, on the caller's coroutines, and calls back with the
    // server's status, message and product id.
    public static void VerifyInappPurchase(MonoBehaviour caller, string purchaseData, string signature, Action<ServerConstants.ResponceStatusCodes, string, string> callback)
    {
        caller.StartCoroutine(postVerification(purchaseData, signature, callback));
    }

    static IEnumerator postVerification(string purchaseData, string signature, Action<ServerConstants.ResponceStatusCodes, string, string> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("purchaseData", purchaseData);
        form.AddField("signature", signature);
        WWW www = new WWW(ServerConstants.ServerURL + ServerConstants.VerifyPurchasePath, form);
        // Resumes once the request completes; the coroutine belongs to the caller, so the callback
        // runs only if that object is still alive.
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            callback(ServerConstants.ResponceStatusCodes.NetworkError, www.error, null);
            yield break;
        }
        // status is read as the enum's number, e.g. 1 for Success.
        VerifyResponse response = JsonUtility.FromJson<VerifyResponse>(www.text);
        callback(response.status, response.message, response.productId);
    }

    public static void PrintMessageInLog(string msg)
    {
        Debug.Log("ServerCallHandler: " + msg);
    }
}
