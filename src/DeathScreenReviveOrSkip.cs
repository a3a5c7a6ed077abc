using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Экран для действий при смерти: либо reward за рекламой, либо перезапуск уровня, либо возврат в меню
/// </summary>
public class DeathScreenReviveOrSkip : MonoBehaviour
{
	// == Поля == //

	// Серилизуемые поля
	[SerializeField] GameObject screen = null; // Объект всего меню
	[SerializeField] GameObject timerGameObject = null; // Объект, в котором отсчет времени
	[SerializeField] float menuDisappearanceDelay = 0.35f; // Задержка перед отключением экрана, после его включения

	[SerializeField] Image timerImage = null; // Форма круга, который формирует таймер
	[SerializeField] int maxTimerValue = 10; // Время таймера в секундах
	[SerializeField] Text timerText = null; // Текст, показывающий время таймера
	[SerializeField] GameObject reviveGameObject = null; // Кнопка НАЗАД В ИГРУ
	[SerializeField] GameObject skipGameObject = null; // Кнопка СКИП УРОВЕНЬ
	[SerializeField] GameObject noThanksGameObject = null; // Кнопка НЕТ СПАСИБО
	
	// Прочие поля
	private float currentTimerValue = 0.0f; // Текущее значение таймера
	public event System.Action plannedAction = null; // Действие, которое нужно совершить (ревайв, скип или ничего)
	private UIManager.MyKey stopBumpy = null; // Ключ, выключающий пульсацию объекта
	public static DeathScreenReviveOrSkip _instance = null;

	// == Методы == //
	// --- Инициализация --- //
	void Awake()
	{
		// Нужно спрятать меню, если с прошлого уровня вдруг осталось активным
		HideMenu();
		_instance = this;
	}

	// --- Подготовка --- //
	private void ResetStateInit()
	{
		// Ставим паузу, чтобы во время прохождения рекламы персонаж, если он двигался, падал в реку
		MainCharacter.Instance.deathPauseIfAd.shouldPause = true;
		// Freezes the game while the screen is open. The countdown therefore uses unscaled time,
		// and ResetStateEnd sets the scale back to 1.
		Time.timeScale = 0.0f;

		// Отключаем на всякий случай кнопку скипа
		skipGameObject.SetActive (false);

		// Включение меню с выключенными объектами
		screen.SetActive (true);

		// Инициализация настроек таймера
		currentTimerValue = maxTimerValue;
		// Shows the full count before Timer's first frame, e.g. "10s" when maxTimerValue is 10.
		timerText.text = currentTimerValue + "s";
		timerImage.fillAmount = 1.0f;

		// Включение таймера
		timerGameObject.SetActive(true);

		// Сперва выключаем кнопку НЕТ СПАСИБО, а после "Revive" или "Skip" кнопку включим и анимируем
		noThanksGameObject.SetActive (false);

		StartCoroutine(UIManager.Instance.ObjectEnableAndFadeIn (1.0f,
			1.0f,
			noThanksGameObject.transform));
	}

	public void InitButton_Revive()
	{
		ResetStateInit ();

		// Инициализация ключа отключения пульсации кнопки НАЗАД В ИГРУ
		stopBumpy = new UIManager.MyKey (false);

		// Какое действие запустится, когда истечёт таймер
		plannedAction = Revive;

		reviveGameObject.SetActive(true);
		StartCoroutine(UIManager.Instance.ObjectPop(0.25f, reviveGameObject.transform));

		// Начало отсчета
		StopCoroutine("Timer");
		// The previous countdown is stopped first so that reopening the screen never runs two at
		// once. The string form is needed because StopCoroutine by name only stops coroutines that
		// were started by name.
		StartCoroutine("Timer");
	}

	public void InitButton_SkipLevel()
	{
		ResetStateInit ();

		// Инициализация ключа отключения пульсации кнопки СКИП УРОВЕНЬ
		stopBumpy = new UIManager.MyKey (false);
		// The skip button keeps pulsing until ResetStateEnd sets stopBumpy.key to true.
		StartCoroutine(UIManager.Instance.BumpyPermanent (0.0f, 0.95f, 1.05f, 0.2f, true, stopBumpy, skipGameObject.transform));

		// Какое действие запустится, когда истечёт таймер
		plannedAction = SkipLevel;

		// Включение кнопки Skip со всплывающей анимацией
		skipGameObject.SetActive(true);
		StartCoroutine(UIManager.Instance.ObjectPop(0.25f, skipGameObject.transform));

		// Начало отсчета
		StopCoroutine("Timer");
		StartCoroutine("Timer");
	}

	// --- Для кнопки ревайва и СКИПА --- //
	private IEnumerator Timer()
	{
		// Reset here as well, so every restart counts from the full value.
		currentTimerValue = maxTimerValue;

		while (currentTimerValue > 0.0f)
		{
			// Unscaled because timeScale is 0 here. Scaled delta time would be zero, and the count
			// would never end.
			currentTimerValue -= Time.unscaledDeltaTime;
			// Clamped so the last frame shows "0s" and an empty circle rather than a negative
			// value.
			if (currentTimerValue < 0.0f)
				currentTimerValue = 0.0f;

			// Rounds to the nearest second. With 10 seconds, 9.6 left shows "10s" and 0.4 left
			// shows "0s".
			timerText.text = Mathf.RoundToInt(currentTimerValue) + "s";
			// Fill is the remaining fraction, e.g. 2.5 of 10 gives 0.25.
			timerImage.fillAmount = currentTimerValue / (float)maxTimerValue;
			yield return null;
		}

		// Время закончилось
		ResetStateEnd ();
		// Running out of time ends the same way as Failure.
		MainCharacter.Instance.FinishDie (false);
	}

	// --- Игрок нажал на дополнительную кнопку: РЕКЛАМА --- //
	public void AdRequest()
	{
		// Пауза самого таймера
		StopCoroutine ("Timer");

		// Прячем таймер, чтобы он не маячил за окном с рекламой
		timerGameObject.SetActive (false);

		// Вызов рекламы
		// В Revive (или же ничего) сообщение попадет, только если игрок таки досмотрел рекламу до конца
		SdkSystem.Instance.ShowVideo (delegate (bool isComplete){

			// Показан ролик или нет
			if (isComplete) {
				// Only a fully watched video runs the planned action: Revive or SkipLevel.
				plannedAction ();
			}
		});

		if (SC_SaveManager.saveContainer.b_gdpr_accepted)
		{
		}
	}

	// --- Игрок нажал на основную/дополнительную кнопку: какой-нибудь из вариантов закрытия этого окна --- //
	// Неудача
	public void Failure()
	{
		ResetStateEnd ();

		// Экран смерти
		MainCharacter.Instance.FinishDie (false);

	}

	// Возобновление
	private void Revive()
	{
		ResetStateEnd ();

		MainCharacter.Instance.Revive ();

		if (SC_SaveManager.saveContainer.b_gdpr_accepted)
		{
		}
	}

	// Скип уровня
	private void SkipLevel()
	{
		ResetStateEnd(true);

		GameManager.Instance.WatchAdDeathSkipLevel();

		if (SC_SaveManager.saveContainer.b_gdpr_accepted)
		{
		}
	}

	// Общая настройка на закрытие экрана
	private void ResetStateEnd(bool partial = false)
	{
		// Остановка отсчета
		StopCoroutine ("Timer");
		// Ends the button pulse started with the current key.
		stopBumpy.key = true;

		// Отключение меню
		// partial === true - для скипа уровня, тогда меню выключается с задержкой, чтобы его анимация успела полностью поменяться
		if (partial) {
			// The skip path hides the screen after menuDisappearanceDelay real seconds (0.35 by
			// default) so its animation can finish. The realtime wait does not depend on
			// timeScale.
			StartCoroutine (HideMenuDelayed());
		}
		else {
			HideMenu ();
		}

		// The flag is cleared before the reference is dropped, because after the null assignment
		// it can no longer be reached.
		MainCharacter.Instance.deathPauseIfAd.shouldPause = false;
		MainCharacter.Instance.deathPauseIfAd = null;
		// Undoes the freeze from ResetStateInit.
		Time.timeScale = 1.0f;
	}

	// для partial
	private IEnumerator HideMenuDelayed() {
		yield return new WaitForSecondsRealtime(menuDisappearanceDelay);
		HideMenu ();
	}

	// Общее выключение меню
	private void HideMenu() {
		// Выключение меню
		screen.SetActive (false);

		// Выключение объектов
		reviveGameObject.SetActive (false);
		skipGameObject.SetActive (false);
		timerGameObject.SetActive (false);
		noThanksGameObject.SetActive (false);
	}
}
