/*
 * Lifecycle contract: activate, deactivate, update by elapsed time, and draw.
 */
namespace PrireBex.Game.Logic
{
    public interface ILogic
    {
        void Activate();
        void DeActivate();
        void Update(float elapsed);
        void Draw();
    }
}
