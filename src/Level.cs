/*
 * Holds the metadata for one level, whether local or online, filled in one pass by the
 * constructor, while version is set separately through SetVersion.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;

public class Level {

	public string name;
	public string path;
	public string localName;
	public int playCount;
	public string description;
	public int playableCharacter;
	public string creator;
	public string backgroundId;
	public bool online;
	public string rating=string.Empty;
	public string date=string.Empty;
	public string version="0";
	public bool featured;

	public string theId;

	/// <summary>
	/// theId is optional and defaults to an empty string; rating and date take the passed values,
	/// replacing their empty-string initializers.
	/// </summary>
	public Level(string localName, string name, string path, int playCount, string description, int playableCharacter, string creator, string backgroundId, bool online, string rating, string date, bool featured, string theId=""){
		this.localName=localName;
		this.name=name;
		this.path=path;
		this.playCount=playCount;
		this.description=description;
		this.playableCharacter=playableCharacter;
		this.creator=creator;
		this.backgroundId=backgroundId;
		this.online=online;
		this.rating=rating;
		this.date=date;
		this.featured=featured;
		this.theId=theId;
	}

	/// <summary>
	/// The constructor never assigns version, so it stays "0" until this is called.
	/// </summary>
	public void SetVersion(string ver){
		version=ver;
	}
}
