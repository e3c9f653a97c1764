/*
 * A value that an EL_IDMap keys by its own ID.
 */
public interface EL_IDMapValue<T_ID>
{
	T_ID GetID();
}
