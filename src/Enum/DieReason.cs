/// <summary>
/// Causes of death that GameControl.Die uses to choose sound, effects and movement.
/// </summary>
public enum DieReason { Obstacle, Water, Air }
