namespace Forms._BaseDialogs;

/// <summary>
/// Art eines Rahmens (RahmenItem.Typ). Der Baum nennt keinen ihrer Werte; sie kommen mit ihrem ersten Nutzer dazu.
/// </summary>
public enum RahmenTyp
{
}
