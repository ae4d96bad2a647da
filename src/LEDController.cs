/*
 * Shows an LED on a tk2d sliced sprite, picking the sprite named "LED" plus color plus state.
 * SetColor, SetState and SetLED all change the fields through SetLED, which swaps the sprite
 * unless the state is Flashing; while flashing, Update alternates the On and Off sprites on a
 * timer.
 */
using UnityEngine;

public class LEDController : MonoBehaviour
{
	public enum LEDColor { Green, Yellow, Red };
	public enum LEDState { On, Off, Flashing};
	public LEDController.LEDColor m_color;
	public LEDController.LEDState m_State;
	public float m_flashTime;

	private float m_timer;
	private tk2dSlicedSprite m_sprite;
	private bool m_currentFlashState;
	
	// Use this for initialization
	void Awake()
	{
        m_sprite = this.GetComponent<tk2dSlicedSprite>();
	}
	
	// Use this for initialization
	void Start()
	{
		SetState( m_State );	
		SetColor( m_color );
		// SetLED skips an unchanged state, so the starting sprite is set here.
		if (m_sprite && m_State != LEDState.Flashing)
		{
			SetSprite();
		}
		// A zero flash time becomes half a second; the timer starts at zero, so the first flashing
		// frame toggles at once.
		if(m_flashTime == 0)
		{
			m_flashTime = 0.5f;
		}
	}

	// Update is called once per frame
	void Update() 
	{
        if (!m_sprite)
        {
            return;
        }
        
        if( m_State == LEDState.Flashing )
		{
			m_timer -= Time.deltaTime;
			if(m_timer <= 0)
			{
				// The flag starts false, so the first toggle shows On.
				if( m_currentFlashState )
				{
                    SetSprite( "Off" );
				}
				else
				{
                    SetSprite( "On" );
				}
				
				m_currentFlashState = !m_currentFlashState;
				m_timer = m_flashTime;
			}
		}
	}
	
    private void SetSprite( string state )
    {
        // For example, Red with "On" gives "LEDRedOn".
        m_sprite.SetSprite("LED" + m_color.ToString() + state);
    }
    
    private void SetSprite()
    {
        SetSprite( m_State.ToString() );
    }
    
    public void SetLED( LEDColor color, LEDState state )
	{
        if( state != m_State || color != m_color )
		{
            m_State = state;
            m_color = color;
            if (m_State != LEDState.Flashing)
            {
                SetSprite( );
            }
        }
	}
	
	public void SetColor( LEDColor color)
    {
        SetLED( color, m_State );
    }
	
    public void SetState( LEDState state )
    {
        SetLED( m_color, state );
    }

    /// <summary>
    /// True maps to On and false to Off.
    /// </summary>
    public void SetState( bool state )
    {
        if( state == false )
		{
			SetState(LEDState.Off);
		}
		else
		{
			SetState(LEDState.On);
		}
    }
}
