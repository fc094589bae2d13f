/*
 * Character helpers: ECharacType sorts the enemies into the kinds the achievements count, and
 * E_NB_CHARAC_TYPE is how many kinds there are.
 */
public class CharacUtils
{
	public enum ECharacType
	{
		E_MALE_CAVEMAN,
		E_FEMALE_CAVEMAN,
		E_MAMMOTH,
		E_TIGERS,
		E_TRICERATOPS,
		E_T_REX,
		E_NB_CHARAC_TYPE,
	}
}
