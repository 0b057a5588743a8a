/*
 * Holds a stage type that adds nothing to GameStage's behaviour.
 */
namespace PropHunt.GameStages
{
  public class StartGameStage : GameStage
  {
  }
}
