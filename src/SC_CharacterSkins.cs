/*
 * Controls a character's look. Start wraps the default head accessories, the normal clothes and
 * every SC_CharacterSkeleton below this object (inactive ones too) into records, and leaves only
 * the first skeleton active. Normal clothes and head accessories first switch back to that first
 * skeleton, then toggle their objects. Special clothes swap the active skeleton and copy the
 * animator state across. Dances wrap each skeleton's controller so "oldDancing" plays the chosen
 * clip. Start must run before any Set method, since they use the arrays it fills.
 */
using UnityEngine;

public class SC_CharacterSkins : MonoBehaviour
{
  /// <summary>
  /// Start reads accessories only from [0]. SetHeadAccessory moves the chosen one under [1] and
  /// returns all others to [0].
  /// </summary>
  [SerializeField] Transform[] head_accesories_parent; // 0 = Default, 1 = Skins


  private Cl_HeadAccesory[] head_accesories;

  [SerializeField] Transform t_normal_clothes_parent;

  [SerializeField] AnimationClip[] dancesAnimations;
  private Cl_NormalCloth[] normal_clothes;

  private CL_SpecialCloth[] special_clothes;

  /// <summary>
  /// sc_CharSkel_current on this Character tracks which skeleton is active; the swap methods read
  /// and replace it.
  /// </summary>
  Character character;

  void Start()
  {
    character = GetComponent<Character>();
    Debug.Log(character);
    //set up the accesories
    head_accesories = new Cl_HeadAccesory[head_accesories_parent[0].childCount];
    for (int i = 0; i < head_accesories_parent[0].childCount; i++)
    {
      head_accesories[i] = new Cl_HeadAccesory(head_accesories_parent[0].GetChild(i));
    }

    //set up the normal clothes
    normal_clothes = new Cl_NormalCloth[t_normal_clothes_parent.childCount];
    for (int i = 0; i < t_normal_clothes_parent.childCount; i++)
    {
      normal_clothes[i] = new Cl_NormalCloth(t_normal_clothes_parent.GetChild(i));
    }

    //set up the special clothes
    SC_CharacterSkeleton[] special_chars = GetComponentsInChildren<SC_CharacterSkeleton>(true);
    special_clothes = new CL_SpecialCloth[special_chars.Length];
    for (int i = 0; i < special_chars.Length; i++)
    {
      special_clothes[i] = new CL_SpecialCloth(special_chars[i]);

      if (i != 0) special_chars[i].gameObject.SetActive(false);
    }
  }
  public void GenerateRandomSkin()
  {
    if (Random.value > 1)
    {
      SetSpecialClothes(special_clothes[Random.Range(0, special_clothes.Length)].s_special_cloth_name);
    }
    else
    {
      // Names are passed rather than records, so the Set methods look up the same entries again.
      SetNormalClothes(normal_clothes[Random.Range(0, normal_clothes.Length)].s_clothName);
      SetHeadAccessory(head_accesories[Random.Range(0, head_accesories.Length)].s_accessory_name);
    }
    SetDance(dancesAnimations[Random.Range(0, dancesAnimations.Length)].name);
  }

  /// <summary>
  /// An unknown dance name returns without change. Otherwise every skeleton, active or not, gets a
  /// new override controller around its current one.
  /// </summary>
  public void SetDance(string _s_dance_Name)
  {
    int i;
    for (i = 0; i < dancesAnimations.Length; i++)
    {
      if (dancesAnimations[i].name == _s_dance_Name) break;
    }
    if (i >= dancesAnimations.Length) return;

    SC_CharacterSkeleton[] allchars = GetComponentsInChildren<SC_CharacterSkeleton>(true);
    for (int j = 0; j < allchars.Length; j++)
    {
      AnimatorOverrideController overrideController = new AnimatorOverrideController(allchars[j].animator.runtimeAnimatorController);
      allchars[j].animator.runtimeAnimatorController = overrideController;
      // The key must be a clip name used in the base controller; the chosen clip replaces it
      // wherever it plays.
      overrideController["oldDancing"] = dancesAnimations[i];
    }
  }

  public void SetSpecialClothes(string _s_special_cloth_Name)
  {
    //find the skeleton that have corrrect name
    int i;
    for (i = 0; i < special_clothes.Length; i++)
    {
      if (special_clothes[i].s_special_cloth_name == _s_special_cloth_Name) break;
    }
    // An unknown name leaves the current skeleton untouched.
    if (i >= special_clothes.Length) return;

    // Nothing happens when the requested skeleton is already current. The target is activated
    // before the copy so its animator is running when the state is applied.
    if (character.sc_CharSkel_current.name != _s_special_cloth_Name)
    {
      special_clothes[i].character.gameObject.SetActive(true);

      //copy the anim
      CopyAnimator(character.sc_CharSkel_current.animator, special_clothes[i].character.animator);

      character.sc_CharSkel_current.gameObject.SetActive(false);

      // The old skeleton is hidden and the reference moved, so later calls compare against the new
      // one.
      character.sc_CharSkel_current = special_clothes[i].character;
    }
  }

  public void SetNormalClothes(string _s_cloth_name)
  {
    Debug.Log("11111" + character);
    // Switches back to skeleton 0 whenever another one is current before toggling clothes.
    if (character.sc_CharSkel_current.name != special_clothes[0].s_special_cloth_name) SetSpecialClothes(special_clothes[0].s_special_cloth_name);

    for (int i = 0; i < normal_clothes.Length; i++)
    {
      // The matching cloth is enabled and every other one disabled; if several share the name, all
      // of them are enabled.
      if (normal_clothes[i].s_clothName == _s_cloth_name) normal_clothes[i].EnableClothes(true);
      else normal_clothes[i].EnableClothes(false);
    }
  }

  public void SetHeadAccessory(string _s_name)
  {
    if (character.sc_CharSkel_current.name != special_clothes[0].s_special_cloth_name) SetSpecialClothes(special_clothes[0].s_special_cloth_name);

    for (int i = 0; i < head_accesories.Length; i++)
    {
      // The chosen accessory goes under [1] and is shown; every other one goes back under [0] and
      // is hidden.
      if (head_accesories[i].s_accessory_name == _s_name) head_accesories[i].ChangeAcessoryParent(head_accesories_parent[1], true);
      else head_accesories[i].ChangeAcessoryParent(head_accesories_parent[0], false);
    }
  }

  public class Cl_HeadAccesory
  {
    public Cl_HeadAccesory(Transform _t_accesory)
    {
      t_headAccessory = _t_accesory;

      // The local rotation and scale are captured once, so each reparenting can restore them.
      v3_local_rotation = _t_accesory.localEulerAngles;
      v3_local_scale = _t_accesory.localScale;

      s_accessory_name = t_headAccessory.name;
    }
    public string s_accessory_name;
    public Transform t_headAccessory;

    [HideInInspector] public Vector3 v3_local_rotation;
    [HideInInspector] public Vector3 v3_local_scale;

    public void ChangeAcessoryParent(Transform _t_NewParent, bool b_isEnabled)
    {
      // Assigning parent keeps the world pose, so local scale, position and rotation are reset
      // afterwards to sit at the new parent's origin.
      t_headAccessory.parent = _t_NewParent;

      t_headAccessory.localScale = v3_local_scale;
      t_headAccessory.localPosition = Vector3.zero;
      t_headAccessory.localEulerAngles = v3_local_rotation;
      t_headAccessory.gameObject.SetActive(b_isEnabled);

    }
  }

  public class Cl_NormalCloth
  {
    public string s_clothName;

    public Transform[] t_clothes;

    public Cl_NormalCloth(Transform _t_cloth)
    {
      s_clothName = _t_cloth.name;
      // The array includes the cloth's own root and inactive descendants, so EnableClothes toggles
      // the root too.
      t_clothes = _t_cloth.GetComponentsInChildren<Transform>(true);
    }
    public void EnableClothes(bool _b)
    {
      foreach (Transform cl in t_clothes)
      {
        cl.gameObject.SetActive(_b);
      }
    }
  }
  public class CL_SpecialCloth
  {
    public string s_special_cloth_name;
    public SC_CharacterSkeleton character;

    public CL_SpecialCloth(SC_CharacterSkeleton _skeleton)
    {
      s_special_cloth_name = _skeleton.name;
      character = _skeleton;
    }
  }

  [System.Serializable]
  public class CL_AnimatorState
  {
    public int i_stateNameHash;
    public float f_speed;
    public float f_normalizedTime;
    public CL_animator_parameter[] parameters;
    public CL_AnimatorState(Animator _animator)
    {
      parameters = new CL_animator_parameter[_animator.parameters.Length];

      f_speed = _animator.GetCurrentAnimatorStateInfo(0).speed;
      f_normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

      i_stateNameHash = _animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

      for (int i = 0; i < parameters.Length; i++)
      {
        parameters[i] = new CL_animator_parameter(_animator.parameters[i], _animator);
      }
    }
    public void PasteAnimatorState(Animator _animator)
    {
      // Playing at the saved normalized time lets the target continue from the same point in the
      // state. The state's speed becomes the whole animator's speed.
      _animator.Play(i_stateNameHash, 0, f_normalizedTime);
      _animator.speed = f_speed;

      for (int i = 0; i < parameters.Length; i++)
      {
        parameters[i].PasteField(_animator);
      }
    }

    [System.Serializable]
    public class CL_animator_parameter
    {
      public string _s_name;
      public AnimatorControllerParameterType _type;
      public bool b_value;
      public float f_value;
      public int i_value;

      public CL_animator_parameter(AnimatorControllerParameter _ator_parameter, Animator _animator)
      {
        _s_name = _ator_parameter.name;
        _type = _ator_parameter.type;

        // Triggers are read with GetBool and written back with SetBool.
        if (_type == AnimatorControllerParameterType.Bool) b_value = _animator.GetBool(_s_name);
        else if (_type == AnimatorControllerParameterType.Float) f_value = _animator.GetFloat(_s_name);
        else if (_type == AnimatorControllerParameterType.Trigger) b_value = _animator.GetBool(_s_name);
        else if (_type == AnimatorControllerParameterType.Int) i_value = _animator.GetInteger(_s_name);
      }

      public void PasteField(Animator _animator)
      {
        if (_type == AnimatorControllerParameterType.Bool) _animator.SetBool(_s_name, b_value);
        else if (_type == AnimatorControllerParameterType.Float) _animator.SetFloat(_s_name, f_value);
        else if (_type == AnimatorControllerParameterType.Trigger) _animator.SetBool(_s_name, b_value);
        else if (_type == AnimatorControllerParameterType.Int) _animator.SetInteger(_s_name, i_value);
      }
    }
  }

  /// <summary>
  /// SetSpecialClothes calls this to carry the animation over between skeletons.
  /// </summary>
  public void CopyAnimator(Animator _source, Animator _target)
  {
    new CL_AnimatorState(_source).PasteAnimatorState(_target);
  }

}
