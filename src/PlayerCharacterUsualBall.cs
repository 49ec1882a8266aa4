/// <summary>
/// Ball-type variant that adds nothing to its base class.
/// </summary>
public class PlayerCharacterUsualBall : PlayerCharacterBallTypeBase
{

}
