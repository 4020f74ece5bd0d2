/*
 * Builds a login id and password from the device. On iOS and Android the id is the advertising
 * identifier that a Unity callback delivers; elsewhere it is the player's IP address. The password
 * is an MD5 hex digest of that id.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class DeviceData 
{

	string advertisingId;
	bool trackingEnabled;
	string error;

	public DeviceData()
	{	
	}
	
	public string LoginId()
	{
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			//ios6以下要讀取裝置id
			Application.RequestAdvertisingIdentifierAsync(
				(string advertisingId, bool trackingEnabled, string error)=>{
				//advertisingId 為device_id
				this.advertisingId = advertisingId;
					Debug.Log("advertisingId "+advertisingId+" "+trackingEnabled+" "+error);
			});
				
			// The return reads advertisingId as it stands at this moment; the callback above
			// writes the field whenever Unity invokes it.
			return this.advertisingId;
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			Application.RequestAdvertisingIdentifierAsync(
				(string advertisingId, bool trackingEnabled, string error)=>{
				//advertisingId 為device_id
				this.advertisingId = advertisingId;
					Debug.Log("advertisingId "+advertisingId+" "+trackingEnabled+" "+error);
			});

			return this.advertisingId;
		}

		
		// other platform
		return 	Network.player.ipAddress;
		
		
	}
	
	public string LoginPwd
	{
		get
		{
 			if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
			{
				//ios6以下要讀取裝置id
				//device_id用2次
				return BuildPassword(advertisingId);
			}
			//使用device_ip 當password
			return BuildPassword(Network.player.ipAddress);
		}
		
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes of the id written twice. Each of MD5's 16 bytes becomes two lowercase
	/// hex digits, so byte 0x0A gives "0a" and the result is 32 characters long.
	/// </summary>
	private string BuildPassword(string _did)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		Byte[] encodedBytes = encoding.GetBytes(_did+_did);
		MD5CryptoServiceProvider md5ServiceProvider = new MD5CryptoServiceProvider();
	    
    	Byte[] result = md5ServiceProvider.ComputeHash(encodedBytes) ;
		
		string hashmd5 = string.Empty;
		
	    for(int i=0;i<result.Length;i++)
	    {
			hashmd5 += System.Convert.ToString(result[i],16).PadLeft(2,'0');
	    }
		
		return hashmd5.PadLeft(32,'0');
	}
}
