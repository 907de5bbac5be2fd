/*
 * Declares four parameterless hooks for a scene extension: Panel, Init, Run and Destroy.
 */
namespace BaseUI
{
    public interface ISceneExtension
    {
        void Panel();
        void Init();
        void Run();
        void Destroy();
    }
}
