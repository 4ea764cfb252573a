// The curve of an audio transition from its start to its end.
public enum LEaseType
{
    Linear,
    EaseIn,
    EaseOut
}
