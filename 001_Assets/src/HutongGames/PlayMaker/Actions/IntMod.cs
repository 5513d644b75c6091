/*
 * Computes the integer remainder of integer divided by divisor and stores it when the state is
 * entered.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Math)]
    public class IntMod : FsmStateAction
    {
		[Tooltip("被除数")]
		[RequiredField]
		public FsmInt integer;
		[Tooltip("除数")]
		[RequiredField]
		public FsmInt divisor;
		[Tooltip("余数")]
		[UIHint(UIHint.Variable)]
		public FsmInt storeResult;

        public override void Reset()
        {
			integer = 0;
			divisor = 1;
        }

        public override void OnEnter()
        {
			doMod();
			Finish();
        }

        private void doMod()
        {
			// C# integer division truncates toward zero, so the remainder takes the sign of the
			// dividend: 7 and 3 give 7 - 3*2 = 1, while -7 and 3 give -7 - 3*(-2) = -1.
			storeResult.Value = integer.Value - divisor.Value * (integer.Value / divisor.Value);		
        }
    }
}
