// Stand-in for the DOTween asset: the game only names its namespace (`using DG.Tweening;`).
namespace DG.Tweening
{
}
