using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Firma gli URL del bucket S3: prepareRequest dà un GET presigned con l'autenticazione in query
/// string di S3 (firma versione 2), valido per expireSeconds secondi.
/// </summary>
public class AmazonS3Url : MonoBehaviour {

    public static AmazonS3Url instance;

    [Header("S3 SETTINGS")]
    public string endpoint = "https://s3.amazonaws.com";
    public string bucket = "YOUR_S3_BUCKET";
    public string accessKeyId = "YOUR_AWS_ACCESS_KEY_ID";
    public string secretKey = "YOUR_AWS_SECRET_KEY";
    public int expireSeconds = 3600;

    void Awake () {
        instance = this;
    }

    /// <summary>
    /// {endpoint}/{bucket}/{key}?AWSAccessKeyId=...&Expires=...&Signature=..., dove Signature è il
    /// Base64 di HMAC-SHA1(secretKey, "GET\n\n\n{Expires}\n/{bucket}/{key}").
    /// </summary>
    public string prepareRequest (string _key) {
        long expires = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expireSeconds;
        string resource = "/" + bucket + "/" + _key;
        string signature;
        using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey))) {
            signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes("GET\n\n\n" + expires + "\n" + resource)));
        }
        return endpoint + resource + "?AWSAccessKeyId=" + Uri.EscapeDataString(accessKeyId) + "&Expires=" + expires + "&Signature=" + Uri.EscapeDataString(signature);
    }
}
