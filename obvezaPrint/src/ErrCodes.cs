namespace obveza.Print
{
	/// <summary>
	/// Results of fragment selection and tag reading. Any value other than E_SUCCESS ends the tag
	/// loop in SelectFragment.execute.
	/// </summary>
	public enum ErrCodes : int
	{
		E_SUCCESS = 0, //выполнено
		E_CANCEL = 5,  //отмена пользователем
		E_NOTAG = 10,  //Отсутствует метка
		E_NOFRAGMENT = 15,  //Отсутствует фрагмент
		E_PATHNOTEXIST = 20, //По указанному адресу, не существует файла
		E_ERROR = 25, //Прочие ошибки
	}

}
