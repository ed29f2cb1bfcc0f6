/*
 * A plain serializable record of player progress that converts to and from UTF-8 JSON bytes.
 * ToBytes writes each field under its own name as one JSON object, and Deserialize reads the same
 * names back into a new instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[System.Serializable]
public class SavedGameData
{
	public float life;
	public float stamina;
	public float agility;
	public float expa;
	public int biomass;
	public double distanceRecord;
	public int skillPoint;
	public int tryGame;
    public bool isAllTutorialComplete;

    /// <summary>
    /// The empty constructor lets Deserialize fill the fields one by one.
    /// </summary>
    public SavedGameData()
    {

    }

    public SavedGameData(float life, float stamina, float agility, float expa, int biomass, double distanceRecord, int skillPoint, int tryGame, bool isAllTutorialComplete)
	{
		this.life = life;
		this.stamina = stamina;
		this.agility = agility;
		this.expa = expa;
		this.biomass = biomass;
		this.distanceRecord = distanceRecord;
		this.skillPoint = skillPoint;
		this.tryGame = tryGame;
        this.isAllTutorialComplete = isAllTutorialComplete;
	}
	
	public override string ToString()
	{
        return string.Format("[SavedGameData] life = {0}, stamina = {1}, agility = {2}, expa = {3}, biomass = {4}, distanceRecord = {5}, skillPoint = {6}, tryGame = {7}, isAllTutorialComplete = {8}", life, stamina, agility, expa, biomass, distanceRecord, skillPoint, tryGame, isAllTutorialComplete);
	}

    public byte[] ToBytes()
    {
        // These key names must match the ones Deserialize reads.
        var serializeDataset = new Dictionary<String, System.Object>() 
		{ 
               { "life", life },
               { "stamina", stamina },
               { "agility", agility },
               { "expa", expa },
               { "biomass", biomass },
               { "distanceRecord", distanceRecord },
               { "skillPoint", skillPoint },
               { "tryGame", tryGame },
			   { "isAllTutorialComplete",isAllTutorialComplete}
        };

        string serializeData = MiniJSON.Json.Serialize(serializeDataset);

        return System.Text.Encoding.UTF8.GetBytes(serializeData);
    }

    public static SavedGameData Deserialize(byte[] bytes)
    {
        string json = System.Text.Encoding.UTF8.GetString(bytes);

        var deserializedData = MiniJSON.Json.Deserialize(json) as Dictionary<String, System.Object>;

        // Null comes back when the bytes are not a JSON object or the object is empty, so an empty
        // save counts as no save.
        if (deserializedData != null && deserializedData.Count > 0)
        {
            var savedGame = new SavedGameData();
            // Each value goes through its string form because the JSON parser returns its own
            // numeric and boolean types, not the field types. A missing key throws instead of
            // giving a default.
            savedGame.life = float.Parse(deserializedData["life"].ToString());
            savedGame.stamina = float.Parse(deserializedData["stamina"].ToString());
            savedGame.agility = float.Parse(deserializedData["agility"].ToString());
            savedGame.expa = float.Parse(deserializedData["expa"].ToString());
            savedGame.biomass = int.Parse(deserializedData["biomass"].ToString());
            savedGame.distanceRecord = double.Parse(deserializedData["distanceRecord"].ToString());
            savedGame.skillPoint = int.Parse(deserializedData["skillPoint"].ToString());
            savedGame.tryGame = int.Parse(deserializedData["tryGame"].ToString());
            savedGame.isAllTutorialComplete = bool.Parse(deserializedData["isAllTutorialComplete"].ToString());

            return savedGame;
        }

        return null;
    }
}
