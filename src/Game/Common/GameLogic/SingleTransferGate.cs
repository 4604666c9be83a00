/*
 * Transfer gate that carries one inspector-set transfer type and nothing more.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Common.GameLogic
{
    public class SingleTransferGate : BaseTransferGate
    {
        public TransferType             transType;
    }
}
