using UnityEngine;
using VacuumShaders.CurvedWorld;

public class SC_CurvedWorldManager : MonoBehaviour 
{
	private static SC_CurvedWorldManager _instance;	//Singleton

	public Transform t_camera_target;	//Player object

	public enum e_curved_state { None=0, Up=1, Down=2, Left=3, Right=4, ZigZagHor=5, UpDown=6, All=7 };
	public e_curved_state cur_curved_state;	//Current curved type

	public AnimationCurve ac_curve;	//Animation curve for the zig-zag bends

	private float _f_end_distance = 200f;	//Distance to start unbending world at the end

	private float _f_left_right_size;
	private float _f_up_down_size;
	private float _step;
	private float _step_start;
	private float _direction;

	void Awake()
	{
		//Setting singleton instance to this object
		_instance = this;
	}



	// Use this for initialization
	void Start () 
	{
		//Setting world bend to none
		CurvedWorld_Controller.current.DisableBend ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Setting left-right and up-down offset based on player z position
		CurvedWorld_Controller.current.SetUpDownOffset (t_camera_target.position.z);
		CurvedWorld_Controller.current.SetLeftRightOffset (t_camera_target.position.z);

		//Checking if player approaches the end of level
		if ((EndLevel.Instance.transform.position.z - t_camera_target.position.z) > _f_end_distance + (100f))
		{			
			//Setting bend based on curve type
			switch (_instance.cur_curved_state)
			{
			case e_curved_state.None:
				//No bend
				_f_up_down_size = 0f;
				// The stored sizes are the starting values for the unbend. With no bend they stay
				// at 0, so the world stays flat.
				_f_left_right_size = 0f;
				break;

			case e_curved_state.Up:
				//Upward bend
				CurvedWorld_Controller.current.SetUpDown (0.5f);
				// Each case stores the size it applied so the unbend branch starts from the bend
				// actually in use.
				_f_up_down_size = 0.5f;
				break;

			case e_curved_state.Down:
				//Downward bend
				CurvedWorld_Controller.current.SetUpDown (-1f);
				_f_up_down_size = -1f;
				break;

			case e_curved_state.Left:
				//Left-ward bend
				CurvedWorld_Controller.current.SetLeftRight (1f);
				_f_left_right_size = 1f;
				break;

			case e_curved_state.Right:
				//Right-ward bend
				CurvedWorld_Controller.current.SetLeftRight (-0.5f);
				_f_left_right_size = -0.5f;
				break;

			case e_curved_state.ZigZagHor:
				//Zig-zag left/right bend
				CurvedWorld_Controller.current.SetLeftRight (Mathf.Lerp (1f, -0.5f, ac_curve.Evaluate((t_camera_target.position.z % 500)/500)));
				_f_left_right_size = Mathf.Lerp (1f, -0.5f, ac_curve.Evaluate((t_camera_target.position.z % 500)/500));
				break;

			// All bends only up/down, between the Down (-1) and Up (0.5) values. UpDown has no
			// case, so it leaves the world as it is.
			case e_curved_state.All:
				//Zig-zag up/down bend
				CurvedWorld_Controller.current.SetUpDown (Mathf.Lerp (-1f, 0.5f, ac_curve.Evaluate((t_camera_target.position.z % 500)/500)));
				_f_up_down_size = Mathf.Lerp (-1f, 0.5f, ac_curve.Evaluate((t_camera_target.position.z % 500)/500));
				break;
			}
		}
		//If close to end of world
		else
		{
			//Unbenting gradually
			CurvedWorld_Controller.current.leftRightSize = Mathf.Lerp (_f_left_right_size, 0f, (t_camera_target.position.z - ((EndLevel.Instance.transform.position.z - (_f_end_distance + 100f))))/_f_end_distance);
			// t is 0 at 300 units before EndLevel and reaches 1 at 100 units before it, over
			// _f_end_distance = 200. Mathf.Lerp clamps t, so the last 100 units stay fully flat.
			CurvedWorld_Controller.current.upDownSize = Mathf.Lerp (_f_up_down_size, 0f, (t_camera_target.position.z - ((EndLevel.Instance.transform.position.z - (_f_end_distance + 100f))))/_f_end_distance);
		}
	}

	/// <summary>
	/// Sets up random curve type
	/// </summary>
	/// <returns>Curve type.</returns>
	public static e_curved_state SetUpRandomCurve()
	{
		//Resetting bend
		CurvedWorld_Controller.current.SetUpDown (0f);
		CurvedWorld_Controller.current.SetLeftRight (0f);

		// Sizes are reset so a new level never unbends from the previous level's values. Update
		// records the new sizes on its next frame.
		_instance._f_up_down_size = 0f;
		_instance._f_left_right_size = 0f;

		//50% chance to create no bend (straight world)
		if (Random.value < 0.50f)
		{
			_instance.cur_curved_state = e_curved_state.None;
		}
		else
		{
			//Random bend type
			_instance.cur_curved_state = (e_curved_state)Random.Range (1, 5);
		}

		//Applying the chosen bend
		switch (_instance.cur_curved_state)
		{
		case e_curved_state.Up:
			//Upward bend
			CurvedWorld_Controller.current.SetUpDown (0.5f);
			break;

		case e_curved_state.Down:
			//Downward bend
			CurvedWorld_Controller.current.SetUpDown (-1f);
			break;

		case e_curved_state.Left:
			//Left-ward bend
			CurvedWorld_Controller.current.SetLeftRight (1f);
			break;

		case e_curved_state.Right:
			//Right-ward bend
			CurvedWorld_Controller.current.SetLeftRight (-0.5f);
			break;
		}

		// The caller gets the state, for example to pass to BuildingsSpawner.InitBuildings.
		return _instance.cur_curved_state;
	}

	/// <summary>
	/// Enables curved world
	/// </summary>
	/// <param name="_b">If set to <c>true</c> enable bend.</param>
	public static void EnableCurvedWorld(bool _b)
	{
		if (_b)
		{
			CurvedWorld_Controller.current.EnableBend ();
		}
		else
		{
			CurvedWorld_Controller.current.DisableBend ();
		}
	}
}
