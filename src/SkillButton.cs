/*
 * Holds the state of one skill button: its scene objects, its FX material with a UV offset, its
 * icon and flags, current and maximum values for induction and cooldown, and the SkillClass it
 * belongs to.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SkillButton
    {
		public GameObject buttonGO;
		public GameObject iconObject;
		public GameObject fxObject;
		public GameObject overlayObject;
		public GameObject disabledObject;
		public Material fxMaterial;
		public Vector2 uvOffset;
		public Texture2D icon;
		public string name;
		public bool active;
		public bool ready;
		public bool usable;
        public bool inductionON;
        public float induction;
        public float inductionMax;
        public bool cooldownON;
        public float cooldown;
        public float cooldownMax;
        public SkillClass skill;
    }
