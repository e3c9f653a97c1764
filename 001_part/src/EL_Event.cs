/*
 * Events raised with Invoke and joined with += and -=; the purchase manager starts each one with
 * an empty handler, so raising it never meets null.
 */
public delegate void EL_Event();

public delegate void EL_Event<T>(T iArgument);
