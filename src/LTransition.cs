using UnityEngine;

public class LTransition {
	//Precalculated outcome:
	public float start_s;
	public float end_s;
	public float Duration { get { return end_s - start_s; } }

	//Transition specification:
	public LEaseType ease;
	public float ease_exponent;

    public LTransition( ) { }
    public LTransition ( LTransition transition ) {
        start_s = transition.start_s;
        end_s = transition.end_s;
        ease = transition.ease;
        ease_exponent = transition.ease_exponent;
    }

    //Makes a transition that immediately starts and ends.
    public static LTransition Instant( ) {
		return new LTransition( );
	}

	//Makes a simple transition that starts automatically and lasts a number of seconds.
	public static LTransition Basic( float duration_s = 0.5f ) {
		return new LTransition {
			start_s = 0f,
			end_s = duration_s,
		};
	}

	public static LTransition Travel( float start_s = 0f, float end_s = 0f, LEaseType ease = LEaseType.Linear, float ease_exponent = 2.0f ) {
		return new LTransition {
			start_s = start_s,
			end_s = end_s,
			ease = ease,
			ease_exponent = ease_exponent,
		};
	}
}
