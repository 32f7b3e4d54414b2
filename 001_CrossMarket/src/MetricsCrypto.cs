/*
 * Negotiates a session key with the server through DataExchange, then enciphers outgoing queries
 * and deciphers replies with Triple DES. ExchangeKeys sends a fresh RSA public key. BeginExchange
 * reads the server's session id, its public key and an RSA-wrapped IV and key. It builds the
 * session IV and key by XORing these with locally generated ones, and sends the local ones under
 * the server's key. FinishExchange then attaches PreProcessQuery and PostProcessQuery to
 * DataExchange's events, which wraps all later non-crypto traffic.
 */
using System;
using UnityEngine;

using System.Security.Cryptography;
using System.Collections.Generic;

#pragma warning disable 162

/// <summary>
/// This class it responsible for automatically enciphering and deciphering data sent to and received by the Fentera's server.
/// </summary>
internal class MetricsCrypto
{
	#region Private members

	/// <summary>
	/// Carries the exchange requests and owns the events the cipher handlers are attached to.
	/// </summary>
	private DataExchange dataEx;

	/// <summary>
	/// Assigned by the server; sent as sid with every enciphered query and with the second exchange
	/// step.
	/// </summary>
	private long sessionId;
	/// <summary>
	/// Session IV and key, each the local half XOR the server half; set in BeginExchange and used
	/// by Encrypt and Decrypt.
	/// </summary>
	private byte[] tdesIV;
	private byte[] tdesKey;

	#endregion

	public MetricsCrypto(DataExchange dataEx)
	{
		this.dataEx = dataEx;
		// Two-way link so DataExchange can call ExchangeKeys when a reply reports a Crypto error.
		this.dataEx.crypto = this;

		// loads a cryptographic service provider
		// this is to avoid a known bug with Unity iOS (see: http://forum.unity3d.com/threads/71451/)
		var tmp = new System.Security.Cryptography.DESCryptoServiceProvider();
		tmp.Clear();
	}

	#region Main enciphering routine

	/// <summary>
	/// Returns at once and generates a 384-bit RSA key pair; callback fires only after both round
	/// trips succeed, while errorCallback receives a failure from any step.
	/// </summary>
	public void ExchangeKeys(Action callback, Action<string> errorCallback)
	{
		System.Security.Cryptography.RSACryptoServiceProvider rsaCrypto;
		try { rsaCrypto = new System.Security.Cryptography.RSACryptoServiceProvider(384); }
		catch(CryptographicException e) { if(errorCallback != null) errorCallback(e.Message); return; }

		// The crypto field makes PreProcessQuery skip this request even when handlers from an
		// earlier exchange are attached.
		var data = new Dictionary<string, string>()
		{
			{ "crypto", 1.ToString() },
			{ "crypto_action", "pub" },
			{ "key", EncodeRSAKey(rsaCrypto) },
		};

		dataEx.SendData<Dictionary<string, object>>(data,
		                response => { BeginExchange(response, callback, errorCallback, rsaCrypto); }, errorCallback);
	}


	#region DER/RSA/TDES black magic

	#region Main key routine

	/// <summary>
	/// Layout: one byte giving the exponent length, the exponent, then the modulus, base64-encoded;
	/// a 3-byte exponent and 48-byte modulus give 1 + 3 + 48 = 52 bytes.
	/// </summary>
	private string EncodeRSAKey(System.Security.Cryptography.RSA rsaCrypto)
	{
		var parameters = rsaCrypto.ExportParameters(false);

		var memStream = new System.IO.MemoryStream();
		var binWriter = new System.IO.BinaryWriter(memStream);

		binWriter.Write((byte)parameters.Exponent.Length);
		binWriter.Write(parameters.Exponent);
		binWriter.Write(parameters.Modulus);

		binWriter.Flush();
		memStream.Flush();

		var encodedKey = Convert.ToBase64String(memStream.ToArray());

		return encodedKey;
	}


	private void BeginExchange(Dictionary<string, object> response, Action callback, Action<string> errorCallback, System.Security.Cryptography.RSA rsaCrypto)
	{
		if(!response.ContainsKey("SID"))
		{
			if(errorCallback != null)
				errorCallback("Missing SID");

			return;
		}

		// The SID must be a string holding a decimal number; long.Parse throws on anything else.
		sessionId = long.Parse((string)response["SID"]);

		var otherRSA = CreateOtherRSA(response, errorCallback, out byte[] pke, out byte[] pkn, out byte[] sym);
		if(otherRSA == null)
		{
			if(errorCallback != null)
				errorCallback("Invalid crypto data");
			return;
		}

		// A fresh provider supplies the random local IV and key.
		var tdes = new TripleDESCryptoServiceProvider();

		// Packs the local IV and key into a block exactly as long as the server's modulus, so raw
		// RSA gets a full-size input.
		var tdesTrailer = Encode3DES(tdes, pkn.Length);

		ExtractEncrypted3DES(rsaCrypto, sym, out byte[] otherIV, out byte[] otherKey);

		// fiddle with received data, as Unity's 3DES is not public typed
		tdesIV = XORBytes(tdes.IV, otherIV);
		// XORBytes sizes its result by the local arrays, so the server halves must be at least as
		// long: an 8-byte IV and 24-byte key for the default provider.
		tdesKey = XORBytes(tdes.Key, otherKey);

		var asymKey = otherRSA.EncryptValue(tdesTrailer);

		var data = new Dictionary<string, string>()
		{
			{ "crypto", 1.ToString() },
			{ "crypto_action", "sym" },
			{ "key", Convert.ToBase64String(asymKey) },
			{ "sid", sessionId.ToString() }
		};

		// The reply body is ignored; the handlers are attached only once this second step
		// succeeds.
		dataEx.SendData<object>(data, response2 => FinishExchange(callback), errorCallback);
	}


	/// <summary>
	/// Decrypted block: byte 0 is the IV length, byte 1 the key length, then the IV, then the key;
	/// lengths 8 and 24 put the IV at bytes 2-9 and the key at bytes 10-33.
	/// </summary>
	private void ExtractEncrypted3DES(System.Security.Cryptography.RSA rsaCrypto, byte[] sym, out byte[] otherIV, out byte[] otherKey)
	{
		// unwrap 3DES key
		var tdesTrailer = rsaCrypto.DecryptValue(sym);
		var otherIVSize = tdesTrailer[0];
		var otherKeySize = tdesTrailer[1];

		otherIV = new byte[otherIVSize];
		otherKey = new byte[otherKeySize];

		Array.Copy(tdesTrailer, 2, otherIV, 0, otherIVSize);
		Array.Copy(tdesTrailer, 2 + otherIVSize, otherKey, 0, otherKeySize);
	}


	/// <summary>
	/// Uses the block layout that ExtractEncrypted3DES reads, zero-filled up to rsaLength: 2 + 8 +
	/// 24 = 34 bytes in a 48-byte buffer leaves 14 trailing zeros.
	/// </summary>
	private byte[] Encode3DES(TripleDES tdes, int rsaLength)
	{
		var memStream = new System.IO.MemoryStream();
		var binWriter = new System.IO.BinaryWriter(memStream);

		binWriter.Write((byte)tdes.IV.Length);
		binWriter.Write((byte)tdes.Key.Length);
		binWriter.Write(tdes.IV);
		binWriter.Write(tdes.Key);

		binWriter.Flush();
		memStream.Flush();

		var trailer = memStream.ToArray();
		var wrapped = new byte[rsaLength];
		Array.Copy(trailer, wrapped, trailer.Length);
		return wrapped;
	}

	#endregion

	#region DER decoding

	private System.Security.Cryptography.RSA CreateOtherRSA(Dictionary<string, object> response, Action<string> errorCallback, out byte[] pke, out byte[] pkn, out byte[] sym)
	{
		if(!GetKeyComponentsFromResponse(response, errorCallback, out pke, out pkn, out sym))
			return null;

		System.Security.Cryptography.RSAParameters rsaParam;
		rsaParam = new System.Security.Cryptography.RSAParameters();
		rsaParam.Exponent = pke;
		rsaParam.Modulus = pkn;

		var otherRSA = new System.Security.Cryptography.RSACryptoServiceProvider();
		otherRSA.ImportParameters(rsaParam);
		return otherRSA;
	}


	/// <summary>
	/// PKE, PKN and SYM must all be present, since the indexer throws otherwise. Returns false when
	/// any is empty or not valid base64, which can leave the outs partly set.
	/// </summary>
	private bool GetKeyComponentsFromResponse(Dictionary<string, object> response, Action<string> errorCallback, out byte[] pke, out byte[] pkn, out byte[] sym)
	{
		pke = null;
		pkn = null;
		sym = null;

		var pkeString = (string)response["PKE"];
		var pknString = (string)response["PKN"];
		var symString = (string)response["SYM"];
		if(string.IsNullOrEmpty(pkeString) || string.IsNullOrEmpty(pknString) || string.IsNullOrEmpty(symString))
			return false;

		try
		{
			pke = Convert.FromBase64String(pkeString);
			pkn = Convert.FromBase64String(pknString);
			sym = Convert.FromBase64String(symString);
		}
		catch(FormatException)
		{
			return false;
		}

		return true;
	}

	#endregion

	private void FinishExchange(Action callback)
	{
		dataEx.PreProcessQuery += PreProcessQuery;
		dataEx.PostProcessQuery += PostProcessQuery;

		if(callback != null)
			callback();
	}

	#endregion

	#region 3DES enciphering routine

	/// <summary>
	/// Builds a new transform from the session key and IV on each call. Whole blocks go through
	/// TransformBlock and the rest through TransformFinalBlock with zero padding: 20 bytes give two
	/// 8-byte blocks plus 4 bytes padded to 8, so 24 bytes come out.
	/// </summary>
	private byte[] Encrypt(byte[] plainData)
	{
		var tdes = new TripleDESCryptoServiceProvider();
		tdes.Padding = PaddingMode.Zeros;

		var encryptor = tdes.CreateEncryptor(tdesKey, tdesIV);

		var memStream = new System.IO.MemoryStream();
		var binWriter = new System.IO.BinaryWriter(memStream);

		var plainDataLength = plainData.Length;
		var offset = 0;
		var blockSize = encryptor.InputBlockSize;
		var chunk = new byte[1024];
		while(plainDataLength - offset >= blockSize)
		{
			var writtenLength = encryptor.TransformBlock(plainData, offset, blockSize, chunk, 0);
			binWriter.Write(chunk, 0, writtenLength);
			offset += writtenLength;
		}

		var finalBlock = encryptor.TransformFinalBlock(plainData, offset, plainDataLength - offset);
		binWriter.Write(finalBlock);

		binWriter.Flush();
		memStream.Flush();

		return memStream.ToArray();
	}

	#endregion

	#region 3DES deciphering routine

	/// <summary>
	/// Mirrors Encrypt, with the session key and IV set by BeginExchange.
	/// </summary>
	private byte[] Decrypt(byte[] crypted)
	{
		var tdes = new TripleDESCryptoServiceProvider();
		tdes.Padding = PaddingMode.Zeros;

		var decryptor = tdes.CreateDecryptor(tdesKey, tdesIV);

		var memStream = new System.IO.MemoryStream();
		var binWriter = new System.IO.BinaryWriter(memStream);

		var cryptedLength = crypted.Length;
		var offset = 0;
		var blockSize = decryptor.InputBlockSize;
		var chunk = new byte[1024];
		while(cryptedLength - offset >= blockSize)
		{
			var writtenLength = decryptor.TransformBlock(crypted, offset, blockSize, chunk, 0);
			binWriter.Write(chunk, 0, writtenLength);
			offset += writtenLength;
		}

		var finalBlock = decryptor.TransformFinalBlock(crypted, offset, cryptedLength - offset);
		binWriter.Write(finalBlock);

		binWriter.Flush();
		memStream.Flush();

		return memStream.ToArray();
	}

	#endregion

	#endregion

	#region Helper methods

	/// <summary>
	/// The result length follows b1, so b2 must be at least as long; {0x0F, 0xF0} XOR {0xFF, 0xFF}
	/// gives {0xF0, 0x0F}.
	/// </summary>
	private static byte[] XORBytes(byte[] b1, byte[] b2)
	{
		var result = new byte[b1.Length];
		for(var i = 0; i < b1.Length; i++)
			result[i] = (byte)(b1[i] ^ b2[i]);
		return result;
	}

	#endregion

	#region Query enciphering

	/// <summary>
	/// Enciphers a query before it is sent to the server.
	/// </summary>
	/// <param name='data'>
	/// Query data.
	/// </param>
	void PreProcessQuery(System.Collections.Generic.IDictionary<string, string> data)
	{
		if(data.ContainsKey("crypto")) // only encipher non crypto messages
			return;

		// The whole form map becomes JSON, is ASCII-encoded and enciphered, and is then replaced
		// in place by the crypto, sid and data fields; DataExchange hands in a per-attempt copy.
		var strQuery = MiniJSON.Json.Serialize(data);
		var bytesQuery = Encrypt(System.Text.Encoding.ASCII.GetBytes(strQuery));
		
		var base64Query = Convert.ToBase64String(bytesQuery);

		data.Clear();
		data["crypto"] = 1.ToString();
		data["sid"] = sessionId.ToString();
		data["data"] = base64Query;
	}

	#endregion

	#region Response deciphering

	/// <summary>
	/// Deciphers a response receives from the server.
	/// </summary>
	/// <param name='response'>
	/// Raw response.
	/// </param>
	/// <returns>
	/// Deciphered response.
	/// </returns>
	object PostProcessQuery(object response)
	{
		// Non-dictionary replies, and any reply lacking crypto or data, pass through unchanged, so
		// plain error objects still reach DataExchange's error check.
		var responseData = response as System.Collections.Generic.Dictionary<string, object>;
		if(responseData == null || !responseData.ContainsKey("crypto") || !responseData.ContainsKey("data"))
			return response;

		// The value must read as True or False; bool.Parse throws otherwise.
		var isCrypting = bool.Parse(responseData["crypto"].ToString());
		if(!isCrypting)
			return response;

		var encData = responseData["data"].ToString();
		var decData64 = Convert.FromBase64String(encData);
		var decData = Decrypt(decData64);

		return MiniJSON.Json.Deserialize(System.Text.Encoding.ASCII.GetString(decData));
	}

	#endregion
}
