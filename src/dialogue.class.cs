/*
 * Plain data types that describe one dialogue node, one player choice, and the small records those
 * two hold in lists. There are no methods. The classes only carry integer node ids that link
 * entries to each other, along with flags, asset references and lists of checks and changes that
 * other code reads. The Space, Header, TextArea and Tooltip attributes only shape how Unity's
 * inspector lays out each field. XmlIgnore marks which fields XmlSerializer leaves out, so an XML
 * copy of an entry keeps its text, ids and most flags but loses every Sprite, AudioClip, VideoClip
 * and GameObject reference.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// System.Serializable lets Unity store instances inline in a component's fields or lists. With
/// only the field initializers, a new dialogue starts with every list empty, loadLevelOnClick
/// false, loadLevelBuildSettingsIndex 0, customStartingNode 0 and animation_delay 0.1f.
/// </summary>
[System.Serializable]
public class dialogue {
  [Space (10)]
  public string label;

  [Space (10)]
  [Header ("Dialogue text")]
  [Space (5)]
  [TextArea]
  public string content;

  /// <summary>
  /// The node and redirect fields are plain ints, so nothing here checks that a redirect names an
  /// existing node.
  /// </summary>
  [Space (10)]
  [Header ("Current node")]
  [Space (5)]
  public int node;

  [Space (10)]
  [Header ("Next node")]
  [Space (5)]
  public int next_node;

  [Space (10)]
  [Header ("Redirect node if affection check fails.")]
  [Space (5)]
  public int next_node_affection_fail;

  [Space (10)]
  [Header ("Redirect node if item check fails.")]
  [Space (5)]
  public int next_node_item_fail;

  /// <summary>
  /// These four fields work as a group: the flag, the build-settings index, the fade flag and the
  /// starting node. With the defaults of false and 0, a new entry does nothing with them until the
  /// flag is set.
  /// </summary>
  [Space (10)]
  [Header ("Load a scene on text area click?")]
  [Space (5)]
  public bool loadLevelOnClick = false;

  [Space (10)]
  [Header ("The id of the scene to be loaded (in build settings).")]
  [Space (5)]
  public int loadLevelBuildSettingsIndex = 0;

  [Space (10)]
  [Header ("Fade screen when loading a new scene (uses CE_Fade) ?")]
  [Space (5)]
  public bool fadeOnLoading = false;

  [Space (10)]
  [Header ("Custom starting node for the level to be loaded (leave 0 for default).")]
  [Space (5)]
  public int customStartingNode = 0;

  [Space (10)]
  [Header ("Text area sensitivity")]
  [Space (5)]
  [Tooltip ("Is the player allowed to get to the next node by clicking on the text area ?")]
  public bool text_area_sensitive;

  [Space (10)]
  [Header ("Should the previous dialogue options be dispawned ?")]
  [Space (5)]
  [Tooltip ("This value should be true if generating new dialogue options.")]
  public bool dispawn_prev_options;

  [Space (10)]
  [Header ("Change background image ?")]
  [Space (5)]
  public bool change_background;

  /// <summary>
  /// DisableBackgroundImage has no Space or Header of its own, so the inspector shows it directly
  /// under the image. Unlike the Sprite above it, it is still written to XML.
  /// </summary>
  [Space (10)]
  [Header ("Background Image")]
  [Space (5)]
  [XmlIgnore]
  public Sprite background_image;
  public bool DisableBackgroundImage = false;

  [Space (10)]
  [Header ("Play background video ?")]
  [Space (5)]
  public bool setBackgroundVideo = false;

  [Space (10)]
  [Header ("Video to play")]
  [Space (5)]
  [XmlIgnore]
  public VideoClip backgroundVideo;

  /// <summary>
  /// loopBackgroundVideo is a plain bool but is still marked XmlIgnore, so an XML copy keeps
  /// setBackgroundVideo and drops the loop setting.
  /// </summary>
  [Space (10)]
  [Header ("Loop background video ?")]
  [Space (5)]
  [XmlIgnore]
  public bool loopBackgroundVideo;

  [Space (10)]
  [Header ("Request the player to submit a name?")]
  [Space (5)]
  public bool requestPlayerName = false;

  [Space (10)]
  [Header ("Display character name ?")]
  [Space (5)]
  public bool display_name;

  [Space (10)]
  [Header ("Character name")]
  [Space (5)]
  public string character_name;

  [Space (10)]
  [Header ("Displaying player's name if one has been chosen.")]
  [Space (5)]
  public bool displayPlayerName = false;

  /// <summary>
  /// random_nodes carries XmlIgnore, so an XML copy keeps this flag but loses the list of nodes to
  /// pick from.
  /// </summary>
  [Space (10)]
  [Header ("Should the next node be random (random events) ?")]
  [Space (1)]
  [Header ("(*This option will override the effect of 'next_node'.)")]
  [Space (5)]
  public bool next_is_random;

  /// <summary>
  /// The field has the same name as its element type. C# allows this and works out from context
  /// whether variableCheck means the field or the type.
  /// </summary>
  [Space (10)]
  [Header ("Check custom variable(s) ?")]
  [Space (5)]
  [XmlIgnore]
  public List<variableCheck> variableCheck = new List<variableCheck> ();

  [Space (10)]
  [Header ("Is the next node based on affection?")]
  [Space (5)]
  [XmlIgnore]
  public List<affectionCheck> affectionsCheck = new List<affectionCheck> ();

  /// <summary>
  /// itemCheck has no XmlIgnore, so these ids are written to XML. The items list further down is
  /// not written.
  /// </summary>
  [Space (10)]
  [Header ("Check item(s) possession (ids in DB).")]
  [Space (5)]
  public List<int> itemCheck = new List<int> ();

  [Space (15)]
  [Header ("Change background music ?")]
  [Space (5)]
  public bool change_sound;

  [Space (10)]
  [Header ("Sound/Music clip")]
  [Space (5)]
  [XmlIgnore]
  public AudioClip sound;

  [Space (10)]
  [Header ("Play a sound clip once ?")]
  [Space (5)]
  public bool play_once;

  [Space (10)]
  [Header ("The sound clip to be played once.")]
  [Space (5)]
  [XmlIgnore]
  public AudioClip sound_once;

  [Space (10)]
  [Header ("Stop previous audio clip ?")]
  [Space (5)]
  public bool kill_previous_clip;

  [Space (10)]
  [Header ("Slowly fade the sound ?")]
  [Space (5)]
  public bool fade;
  
  /// <summary>
  /// characters and prefabs are separate lists of Unity object references. Both are left out of XML
  /// and both start empty.
  /// </summary>
  [Space (10)]
  [Header ("Character Sprites list")]
  [Space (5)]
  [Tooltip ("Please, leave these fields empty if you wish to have no character sprite.")]
  [Space (5)]
  [XmlIgnore]
  public List<Sprite> characters = new List<Sprite> ();

  [Space (10)]
  [Header ("A list of 3D prefabs to be displayed (lower priority than character sprites)")]
  [Space (5)]
  [XmlIgnore]
  public List<GameObject> prefabs = new List<GameObject> ();

  [Space (10)]
  [Header ("Character Sprite scaling (leave 0 for default)")]
  [Space (5)]
  [XmlIgnore]
  public List<float> char_scale = new List<float> ();

  [Space (15)]
  [Header ("Animate sprite ?")]
  [Space (5)]
  public bool animate_sprite;

  [Space (15)]
  [Header ("Loop animation ?")]
  [Space (5)]
  public bool loop_animation;
  
  [Space (15)]
  [Header ("Animation sprite list")]
  [Space (5)]
  [XmlIgnore]
  public List<Sprite> animation_sprites = new List<Sprite> ();

  /// <summary>
  /// animation_spawn is a bare int index. Nothing in this class limits it to the number of entries
  /// in characters.
  /// </summary>
  [Space (15)]
  [Header ("Index of sprite spawn point to have the animation applied to.")]
  [Header ("The spawn point in question must be assigned a sprite (via the characters list) beforehand.")]
  [Space (5)]
  public int animation_spawn;

  [Space (15)]
  [Header ("Delay between changing sprites during animation.")]
  [Space (5)]
  public float animation_delay = 0.1f;

  [Space (10)]
  [Header ("Random node list")]
  [Space (5)]
  [Tooltip ("If the above option is true, the next node will be randomly selected from one of these node.")]
  [XmlIgnore]
  public List<int> random_nodes = new List<int> ();

  [Space (10)]
  [Header ("List of items (ids) to receive.")]
  [Space (5)]
  [XmlIgnore]
  public List<int> items = new List<int> ();

  [Space (15)]
  [Header ("Affections to be updated / values (refer to doc.)")]
  [Space (5)]
  [XmlIgnore]
  public List<affectionUpdate> affectionsToUpdate = new List<affectionUpdate> ();

  [Space (10)]
  [Header ("Alter custom variable(s) ?")]
  [Space (5)]
  [XmlIgnore]
  public List<alterCustomVariable> alterCustomVariables = new List<alterCustomVariable> ();

  [Space (15)]
  [Header ("List of CG (ids) to unlock")]
  [Space (5)]
  [XmlIgnore]
  public List<int> cg_to_unlock = new List<int> ();

  [Space (15)]
  [Header ("GameObjects to spawn")]
  [Space (5)]
  [XmlIgnore]
  public List<objectSpawnData> objectsToSpawn = new List<objectSpawnData> ();

  [Space (15)]
  [Header ("Functions to invoke from CE_CustomFunctions.cs")]
  [Space (5)]
  [XmlIgnore]
  public List<invokeInfo> functionsToInvoke = new List<invokeInfo> ();

  /// <summary>
  /// HideInInspector hides tab and tabStr in the inspector, and XmlIgnore keeps them out of XML. As
  /// public fields of a Serializable class, Unity still stores them.
  /// </summary>
  [HideInInspector]
  [XmlIgnore]
  public int tab;

  [HideInInspector]
  [XmlIgnore]
  public string tabStr;
}

/// <summary>
/// choice repeats dialogue's routing fields: node, next_node, the two fail redirects, random_nodes,
/// and the item, affection and variable checks. It has none of the background, character or
/// animation fields, and its only sound field is a single click sound.
/// </summary>
[System.Serializable]
public class choice {
  [Space (10)]
  public string label;

  [Space (10)]
  [Header ("Choice text")]
  [Space (5)]
  [TextArea]
  public string content;

  [Space (10)]
  [Header ("Current node")]
  [Space (5)]
  public int node;

  [Space (10)]
  [Header ("Next node")]
  [Space (5)]
  public int next_node;

  [Space (10)]
  [Header ("Redirect node if affection check fails.")]
  [Space (5)]
  public int next_node_affection_fail;

  [Space (10)]
  [Header ("Redirect node if item check fails.")]
  [Space (5)]
  public int next_node_item_fail;

  [Space (10)]
  [Header ("Should the next node be random (random events) ?")]
  [Space (1)]
  [Header ("(*This option will override the effect of 'next_node'.)")]
  [Space (5)]
  public bool next_is_random;

  [Space (10)]
  [Header ("Play an audio clip on click ?")]
  [Space (5)]
  public bool sound_on_click;

  [XmlIgnore]
  public AudioClip sound;

  [HideInInspector]
  [XmlIgnore]
  public int tab;

  [HideInInspector]
  [XmlIgnore]
  public string tabStr;

  [Space (10)]
  [Header ("Check custom variable(s) ?")]
  [Space (5)]
  [XmlIgnore]
  public List<variableCheck> variableCheck = new List<variableCheck> ();

  /// <summary>
  /// This list is named alterCustomVariable, while the matching list in dialogue is named
  /// alterCustomVariables. Code that reads both classes has to use each name as written.
  /// </summary>
  [Space (10)]
  [Header ("Alter custom variable(s) ?")]
  [Space (5)]
  [XmlIgnore]
  public List<alterCustomVariable> alterCustomVariable = new List<alterCustomVariable> ();

  [Space (10)]
  [Header ("Is the next node based on affection?")]
  [Space (5)]
  [XmlIgnore]
  public List<affectionCheck> affectionsCheck = new List<affectionCheck> ();

  [Space (10)]
  [Header ("Check item(s) possession (ids in DB).")]
  [Space (5)]
  public List<int> itemCheck = new List<int> ();

  [Space (10)]
  [Header ("Random node list")]
  [Space (5)]
  [Tooltip ("If the above option is true, the next node will be randomly selected from one of these node.")]
  [XmlIgnore]
  public List<int> random_nodes = new List<int> ();

  [Space (15)]
  [Header ("Functions to invoke from CE_CustomFunctions.cs")]
  [Space (5)]
  [XmlIgnore]
  public List<invokeInfo> functionsToInvoke = new List<invokeInfo> ();
}

/// <summary>
/// Pairs a function name with a float delay. The name is a free string, and nothing here checks it
/// against any method.
/// </summary>
[System.Serializable]
public class invokeInfo {
  public string functionName;
  public float delay;
}

/// <summary>
/// Pairs a character id with a minimum affection value. Both default to 0.
/// </summary>
[System.Serializable]
public class affectionCheck {
  public int characterId;
  public int minimumRequiredAffection;
}

/// <summary>
/// The three bools are independent, so nothing here stops more than one of them being true. Any
/// precedence between them is left to whatever code applies the update with the affection value.
/// </summary>
[System.Serializable]
public class affectionUpdate {
  public int character_id;
  public bool increase_affection;
  public bool descrease_affection;
  public bool set_affection;
  public int affection;
}

/// <summary>
/// Each check has three separate comparison flags and its own redirect node id. That redirect is
/// apart from the entry's next_node_affection_fail and next_node_item_fail.
/// </summary>
[System.Serializable]
public class variableCheck {
  public int variableId;
  public bool checkExactValue;
  public bool checkMoreThan;
  public bool checkLessThan;
  public int valueToCheck;
  public int redirectNodeIdOnCheckFail;
}

/// <summary>
/// toSubtract and toAdd are both present, along with setExactValue and toSet. Every int defaults to
/// 0, so a new record with setExactValue false has zero for both amounts.
/// </summary>
[System.Serializable]
public class alterCustomVariable {
  public int variableId;
  public int toSubtract;
  public int toAdd;
  public bool setExactValue;
  public int toSet;
}

/// <summary>
/// None of these fields carries XmlIgnore, but the only lists shown holding objectSpawnData are
/// themselves XmlIgnore. customScale sits next to the setCustomScale flag, and both Vector3 fields
/// default to zero.
/// </summary>
[System.Serializable]
public class objectSpawnData {
  public GameObject prefabToSpawn;
  public Vector3 coordinates;
  public bool setCustomScale;
  public Vector3 customScale;
}
