/*
 * Inspector entry for one entity a Word provides or summons: its parameters, spawn spot,
 * level-start flag and required held items.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	[System.Serializable]
	public class WordEntityData
	{
		public WordEntity entity;

		public bool initializeWithLevel = false;
		
		public string entityParameters;
		
		public bool customPosition = false;
		
		public Transform entitySpot;
		
		public bool adjustToPlayerZ;
		
		public bool isRequiredEntity = false;
		
		public WordEntity[] requiredEntity;
		
		public bool wasSummoned = false;
	}
}
