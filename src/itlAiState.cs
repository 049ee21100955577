using Box2D.XNA;

namespace Implode
{
    /// <summary>
    /// AI state.
    /// This is an abstract test of an AI state.
    /// </summary>
    public abstract class itlAiState
    {
        //-------
		/// <summary>
		/// Enter the specified actor and does work that needs to be done to enter the state.
		/// </summary>
		/// <param name="actor">Actor.</param>
        abstract public void Enter(itlAiActor pActor);
        /// <summary>
        /// Called every update while the actor is in this state.
        /// </summary>
        abstract public void Execute(itlAiActor pActor);
        abstract public void Exit(itlAiActor pActor);
    }
}
