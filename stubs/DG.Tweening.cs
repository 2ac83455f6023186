// A stand-in for the DOTween package's namespace: LittleEmojiBehaviour imports it and calls none of it.
namespace DG.Tweening
{
}
