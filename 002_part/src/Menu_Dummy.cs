/*
 * 非表示メニューが前で表示されているのをごまかす為
 */
public class Menu_Dummy : GARRILIX_Menu
{
}
