/*
 * Holds the game's user-facing text as parallel tables. LanguageList names fifteen languages, and
 * the string tables below give their translations in that same order, so one index picks one
 * language across the tables. The class has no lookup method and no state beyond these static
 * fields. Code that reads a table chooses the index itself, and nothing here checks that an index
 * is in range or that a table matches LanguageList in length. The English entries show text for
 * the main menu, settings, pause menu, control hints and yes/no confirmation prompts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Being static, the class cannot be instantiated, and its field initializers run once before
    /// first use, so every reader shares the same tables. The readonly modifier only stops the
    /// fields from being reassigned; the array elements and the list contents can still be
    /// overwritten by any code that holds them.
    /// </summary>
    public static class TInternationalization
    {
        /// <summary>
        /// This order is the key to every table. Position 0 is English, 1 Simplified Chinese, 2
        /// Traditional Chinese, 3 Japanese, 4 Korean, 5 Thai, 6 Vietnamese, 7 French, 8 Russian, 9
        /// German, 10 Italian, 11 Turkish, 12 Spanish, 13 Portuguese and 14 Polish. Because this is
        /// a List, readonly does not block Add, Insert or Remove. Inserting a language shifts every
        /// later index, so each string table would need a matching entry inserted at the same
        /// position.
        /// </summary>
        public static readonly List<string> LanguageList = new List<string>()
        {
            "English", "简体中文", "繁體中文", "日本語", "한국어", "ไทย", "Tiếng Việt", "Français","Pусский","Deutsch","Italiano","Türkçe","Español","Português","Polski"
        };
        /// <summary>
        /// The tables line up by position with LanguageList. For example, LanguageList[7] is
        /// "Français" and Continue[7] is "Continuer". Continue[12] and Continue[13] are both
        /// "Continuar" because Spanish and Portuguese share the word. That repeated entry must
        /// stay, or Polish would move from 14 to 13.
        /// </summary>
        public static readonly string[] Continue = { "Continue", "继续游戏", "繼續遊戲", "続行する","계속 플레이","เล่นต่อ", "Tiếp tục", "Continuer",
            "Продолжить","Weiter","Continua","Devam Et","Continuar","Continuar","Dalej"
        };
        /// <summary>
        /// Same layout as Continue: one entry per language in LanguageList order, with no fallback
        /// if an index is missing.
        /// </summary>
        public static readonly string[] New = { "New Game", "新游戏", "新遊戲", "新しいゲーム","새 게임","เริ่มเกมใหม่","Trò chơi mới","Nouveau jeu",
            "Новая игра","Neues Spiel","Nuova partita","Yeni Oyun","Nuevo juego","Novo Jogo","Nowa gra"
        };
        /// <summary>
        /// Chinese entries use the word for stage or level, while most others use chapter. Each
        /// entry is just the text for its own language, and nothing ties it to the other tables'
        /// wording.
        /// </summary>
        public static readonly string[] Levels = { "Select Chapter", "选择关卡", "選擇關卡", "ステージ選択", "챕터 선택","เลือกด่าน","Chọn chương","Choix du chapitre",
            "Выбор главы","Kapitel auswählen","Seleziona capitolo","Bölüm Seç","Seleccionar capitulo","Selecionar Capítulo","Wybierz rozdział"
        };
        /// <summary>
        /// Positions 2 and 3 are both "設定" because Traditional Chinese and Japanese write it the
        /// same way. Identical entries are kept as separate slots, and removing one would shift
        /// every later language.
        /// </summary>
        public static readonly string[] Options = { "Settings", "设置" ,"設定","設定", "설정","ตั้งค่า","Cài đặt","Paramètres","Настройки","Einstellungen","Impostazioni","Ayarlar","Ajustes","Ajustes","Ustawienia"};
        public static readonly string[] Quit = { "Quit Game", "退出游戏", "退出遊戲", "ゲーム終了","나가기","ออก","Thoát trò chơi","Quitter",
            "Выход","Spiel beenden","Abbandona il gioco","Oyundan Çık","Salir del juego","Sair do Jogo","Zamknij grę"
        };

        /// <summary>
        /// Long prompts are split across several source lines only for readability. In a C# array
        /// initializer, commas separate the elements and line breaks do not, so the layout of the
        /// lines has no effect on indices.
        /// </summary>
        public static readonly string[] AlertNewGame = { "Starting a new game will overwrite the existing progress. Proceed?",
            "开始新游戏会覆盖已有检查点。是否继续？", "若開始新遊戲，原本存檔點的紀錄將會被取代。是否繼續？",
            "新しいゲームを開始すると通過したチェックポイントは上書きされます。続けますか？","새 게임을 시작하면 기존 진행 상황이 덮어쓰기 됩니다, 진행하시겠습니까?",
            "เมื่อเริ่มเกมใหม่ จะลบข้อมูลการเล่นเดิมที่มีอยู่ ดำเนินการต่อหรือไม่?","Khi bắt đầu trò chơi mới thì sẽ ghi đè lên tiến trình hiện tại. Tiếp tục?",
            "Débuter un nouveau jeu supprimera la progression actuelle. Poursuivre ?","Выбор новой игры приведет к потере текущего прогресса. Продолжить?",
            "Wenn du ein neues Spiel beginnst, wird dein bisheriger Fortschritt gelöscht. Fortfahren?","Iniziando una nuova partita, il progresso esistente sarà cancellato. Vuoi procedere?",
            "Yeni bir oyuna başlarsan mevcut ilerlemen kaybedilecek. Devam et?","Iniciar un nuevo juego sobrescribirá el progreso existente. ¿Proceder?",
            "Ao iniciar um jogo novo irá sobrescrever o progresso atual. Continuar?","Rozpoczęcie nowej gry spowoduje nadpisanie istniejącego postępu. Kontynuować?"
        };

        /// <summary>
        /// Italian (10) and Spanish (12) repeat the English "No" at 0. Each language still keeps
        /// its own slot.
        /// </summary>
        public static readonly string[] No = { "No", "否", "否", "いいえ","아니오","ไม่","Không","Non","Нет","Nein","No","Hayır","No"," Não","Nie" };
        /// <summary>
        /// Yes and No are separate arrays, so a pair shown together only matches when both are read
        /// with the same index. Example: index 7 gives "Oui" here and "Non" in No.
        /// </summary>
        public static readonly string[] Yes = { "Yes", "是", "是", "はい","네","ใช่","Có","Oui","Да","Ja","Sì","Evet","Sí","Sim","Tak" };

        /// <summary>
        /// Same structure as AlertNewGame, with chapter in place of game. The two arrays are
        /// independent, so a change to one translation does not carry over to the other.
        /// </summary>
        public static readonly string[] AlertNewLevel = { "Starting a new chapter will overwrite the existing progress. Proceed?",
            "开始新关卡会覆盖已有检查点。是否继续？","若開始新關卡，原本存檔點的紀錄將會被取代。是否繼續？","新しくステージを始めると通過したチェックポイントは上書きされます。続けますか？",
            "새 챕터를 시작하면 기존 진행 상황이 덮어쓰기 됩니다, 진행하시겠습니까?","เมื่อเริ่มด่านใหม่ จะลบข้อมูลการเล่นเดิมที่มีอยู่ ดำเนินการต่อหรือไม่?",
            "Khi bắt đầu chương mới thì sẽ ghi đè lên tiến trình hiện tại. Tiếp tục?",
            "Débuter un nouveau chapitre supprimera la progression actuelle. Poursuivre ?","Выбор новой главы приведет к потере текущего прогресса. Продолжить?",
            "Wenn du ein neues Kapitel beginnst, wird dein bisheriger Fortschritt gelöscht. Fortfahren?","Iniziando un nuovo capitolo, il progresso esistente sarà cancellato. Vuoi procedere?",
            "Yeni bir bölüme başlarsan mevcut ilerlemen kaybedilecek. Devam et?",
            "Iniciar un nuevo capitulo sobrescribirá el progreso existente. ¿Proceder?",
            "Ao iniciar um capítulo novo irá sobrescrever o progresso atual. Continuar?",
            "Rozpoczęcie nowego rozdziału spowoduje nadpisanie istniejącego postępu. Kontynuować?"
        };

        /// <summary>
        /// Several languages reuse the English word: positions 6, 9, 10 and 11 are all "Video".
        /// Positions 1 and 3 share "画面" for Simplified Chinese and Japanese.
        /// </summary>
        public static readonly string[] Video = { "Video", "画面", "畫面", "画面","화면","วีดีโอ","Video","Vidéo","Видео","Video","Video","Video","Vídeo","Vídeo","Wideo" };
        public static readonly string[] Audio = { "Audio", "声音", "聲音", "音声","소리","เสียง","Âm thanh","Audio","Звук","Audio","Audio","Ses","Sonido","Áudio","Dźwięk" };
        /// <summary>
        /// Some entries are far longer than the English one; Vietnamese at 6 is "Cơ chế trò chơi".
        /// Text length therefore varies widely across languages.
        /// </summary>
        public static readonly string[] GamePlay = { "Gameplay", "游戏", "遊戲", "ゲームプレイ","게임 플레이","เกมเพลย์","Cơ chế trò chơi","Gameplay","Игра","Spiel","Gioco","Oynanış","Jugabilidad","Jogabilidade","Rozgrywka" };
        /// <summary>
        /// Entries range from short labels to full phrases, such as the Russian at index 8.
        /// Whatever displays them gets text of very different lengths for the same index.
        /// </summary>
        public static readonly string[] ResetToDefaults = { "Restore default settings", "设为默认", "設為預設值", "デフォルト設定","설정 초기화","รีเซ็ทการตั้งค่าเริ่มต้น","Khôi phục cài đặt mặc định",
            "Rétablir par défaut","Восстановить настройки по умолчанию","Standardeinstellungen wiederherstellen","Ripristina impostazioni standard","Varsayılan Ayarlara Dön",
            "Restaurar configuración predeterminada","Restaurar aos padrões originais","Przywróć ustawienia domyślne"
        };

        public static readonly string[] Back = { "Back", "返回", "返回", "戻る","돌아가기","กลับ","Quay lại","Retour","Назад","Zurück","Indietro","Geri Dön","Atrás","Voltar","Powrót" };
        /// <summary>
        /// Only the closing brace sits on the next source line. The fifteen entries are all on this
        /// line.
        /// </summary>
        public static readonly string[] Resolution = {"Resolution", "分辨率", "解析度", "解像度","해상도","ความละเอียดภาพ","Độ phân giải","Résolution","Разрешение","Auflösung","Risoluzione","Çözünürlük","Resolución","Resolução","Rozdzielczość"
        };
        public static readonly string[] DisplayMode = { "Display Mode", "显示模式", "顯示模式", "表示モード","디스플레이 모드","การแสดงผล","Chế độ hiển thị","Affichage","Режим дисплея","Anzeigemodus","Modalità visualizzazione","Ekran Modu",
            "Modo de pantalla","Modo de Visualização","Tryb wyświetlania"
        };
        /// <summary>
        /// Windowed and Fullscreen are parallel arrays, so both must be read with the same index to
        /// give one language's pair of options.
        /// </summary>
        public static readonly string[] Windowed = { "Windowed", "窗口", "視窗", "ウィンドウ","윈도우","หน้าต่าง","Cửa sổ","Fenêtre","Оконный","Fenster","Finestra","Pencere","Ventana","Janela","Z oknami" };
        public static readonly string[] Fullscreen = { "Fullscreen", "全屏", "全螢幕", "フルスクリーン","풀 스크린","เต็มจอ","Toàn màn hình","Plein écran","Полноэкранный","Vollbildschirm","Schermo intero","Tam Ekran","Pantalla com.",
            "Tela Cheia","Pełny ekran"
        };
        public static readonly string[] GraphicQuality = { "Graphics Quality", "画质", "畫質", "画質","그래픽 품질","กราฟิก","Chất lượng đồ họa","Qualité graphique","Качество графики","Grafik-Qualität","Qualità grafica","Grafik Kalitesi","Calidad de los gráficos",
            "Qualidade dos Gráficos","Jakość grafiki"
        };
        /// <summary>
        /// Only positions 1 to 4 (the Chinese, Japanese and Korean entries) differ from "VSync";
        /// positions 5 through 14 repeat it. Those repeated slots are still needed so that every
        /// language index resolves to an entry.
        /// </summary>
        public static readonly string[] Vsync = { "VSync", "垂直同步", "垂直同步", "垂直同調","수직 동기화","VSync","VSync","VSync","VSync","VSync","VSync","VSync","VSync","VSync","VSync" };
        /// <summary>
        /// On and Off pair by index. For example, index 7 gives "Activer" and "Désactiver", and
        /// index 12 gives "Si" and "no".
        /// </summary>
        public static readonly string[] On = { "On", "开", "開", "オン","온","เปิด","Bật","Activer","Вкл.","An","Attivato","Açık","Si","Ligado","Włącz" };
        public static readonly string[] Off = { "Off", "关", "關", "オフ","오프","ปิด","Tắt","Désactiver","Выкл.","Aus","Disattivato","Kapalı","no","Desligado","Wyłącz" };
        public static readonly string[] Brightness = { "Brightness", "亮度", "亮度", "明るさ","밝기","ความสว่าง","Độ sáng","Luminosité","Яркость","Helligkeit","Luminosità","Parlaklık","Brillo","Brilho","Jasność" };
        /// <summary>
        /// The English entry reads "Volume" even though the field is spelled differently. Code has
        /// to refer to the field name as written.
        /// </summary>
        public static readonly string[] Volumn = { "Volume", "音量", "音量", "音量","볼륨","ระดับเสียง","Âm lượng","Volume","Громкость","Lautstärke","Volume","Seviye","Volumen","Volume","Głośność" };
        public static readonly string[] ObjectHints = { "Hints", "游戏提示", "遊戲提示", "ゲームヒント","게임 도움말","บอกใบ้","Gợi ý","Indices","Подсказки","Tipps","Aiuto","İpuçları","Consejos","Dicas","Wskazówki" };
        /// <summary>
        /// As in every table here, the entry at index 8 is Russian.
        /// </summary>
        public static readonly string[] MouseSensitivity = { "Mouse Sensitivity", "鼠标灵敏度", "游標靈敏度", "マウス感度","마우스 감도","ความไวเมาส์","Độ nhạy của chuột","Sensibilité souris","Чувствительность","Maus-Sensibilität",
            "Sensibilità mouse","Fare Hassasiyeti","Sensibilidad del mouse","Sensibilidade do Mouse","Czułość myszki"
        };
        /// <summary>
        /// French at 7 and German at 9 both keep "Vibration", the same as the English at 0.
        /// </summary>
        public static readonly string[] Vibration = { "Vibration", "震动", "震動", "振動","진동","การสั่น","Độ rung","Vibration","Вибрация","Vibration","Vibrazione","Titreşim","Vibración","Vibração","Wibracje" };
        /// <summary>
        /// Entries describe the choice between input methods. The two choices themselves are held
        /// in MouseKeyboard and Controller below.
        /// </summary>
        public static readonly string[] ControlDevice = { "Input Device", "输入设备", "輸入設備", "入力デバイス","입력 장치","เชื่อมต่ออุปกรณ์","Thiết bị đầu vào","Dispositif d'entrée","Устройство ввода","Eingabegerät","Dispositivo di controllo","Kontrol",
            "Dispositivo de entrada","Inserir Dispositivo","Urządzenie wejściowe"
        };
        /// <summary>
        /// The Russian entry at 8 contains "\n", an escaped newline, followed by a hyphen. Where
        /// the string is drawn, the text breaks onto a second line. The escape belongs to the data
        /// and must survive any edit.
        /// </summary>
        public static readonly string[] MouseKeyboard = { "Mouse & Keyboard", "键鼠", "鍵盤與滑鼠", "マウス","마우스와 키보드","เมาส์ & คีย์บอร์ด","Chuột & bàn phím","Souris & clavier","Мышь и\n- клавиатура","Maus & Tastatur",
            "Mouse & tastiera","Fare & Klavye","Ratón y teclado","Mouse e Teclado","Myszka i klawiatura"
        };
        /// <summary>
        /// German (9), Italian (10) and Polish (14) keep the English "Gamepad". Simplified and
        /// Traditional Chinese differ here ("手柄" versus "搖桿").
        /// </summary>
        public static readonly string[] Controller = { "Gamepad", "手柄", "搖桿", "パッド","컨트롤러","คอนโทรลเลอร์","Điều khiển","Manette","Геймпад","Gamepad","Gamepad","Oyun Kolu","Mando","Controle","Gamepad" };
        /// <summary>
        /// A question counterpart to ResetToDefaults above. It is stored as a separate array, so
        /// the two can be worded differently per language.
        /// </summary>
        public static readonly string[] AlertResetToDefault = { "Restore default settings?", "是否将所有设置变为默认？", "是否將所有設定更改為預設值？", "全ての設定を初期化しますか？","모두 초기화하시겠습니까?","ต้องการรีเซ็ทการตั้งค่าเป็นแบบเริ่มต้นหรือไม่?",
            "Khôi phục cài đặt mặc định?","Rétablir les paramètres par défaut ?","Восстановить настройки по умолчанию?","Standardeinstellungen wiederherstellen?","Ripristina impostazioni standard?",
            "Varsayılan ayarlara geri dön?","¿Restaurar configuración predeterminada?","Restaurar aos padrões originais?","Przywrócić ustawienia domyślne?"
        };
        /// <summary>
        /// Positions 1 and 2 hold the same Chinese text, kept as two slots so that Traditional
        /// Chinese stays at index 2.
        /// </summary>
        public static readonly string[] AlertQuit = { "Quit and return to desktop?", "是否退出到桌面？", "是否退出到桌面？", "終了してデスクトップに戻りますか？","바탕화면으로 돌아가시겠습니까?","ต้องการกลับสู่หน้าเดสก์ทอปหรือไม่?",
            "Thoát và quay lại màn hình nền?","Quitter et fermer le jeu ?","Выйти и вернуться на рабочий стол?","Zurück zum Desktop?","Chiudere e tornare al desktop?",
            "Masaüstüne dön?","¿Salir y regresar al escritorio?","Sair e retornar a área de tralho?","Zamknąć i powrócić do pulpitu?"
        };

        /// <summary>
        /// Vietnamese at 6 uses the same word as Continue[6]. The two arrays are still separate,
        /// and changing one does not change the other.
        /// </summary>
        public static readonly string[] Resume = { "Resume", "回到游戏", "回到遊戲", "ゲームに戻る","게임으로 돌아가기","กลับเข้าเกม","Tiếp tục","Reprendre","Продолжить","Weiter","Riprendi","Devam Et",
            "Continuar","Continuar","Wznów"
        };
        /// <summary>
        /// Translations vary in meaning: the French at 7 and Russian at 8 read as "last checkpoint"
        /// or "last save" rather than "load". They are still indexed exactly like the other tables.
        /// </summary>
        public static readonly string[] LoadCheckpoint = { "Load Checkpoint", "载入检查点", "載入存檔點", "チェックポイントをロードする","체크포인트 로딩","ดาวน์โหลดเช็คพอยท์","Tải điểm đánh dấu","Dernier point de contrôle",
            "Последнее сохранение","Checkpoint laden","Carica checkpoint","Kaldığın Yerden Başla","Cargar punto de control","Carregar Checkpoint","Załaduj punkt kontrolny"
        };
        public static readonly string[] RestartChapter = { "Restart Chapter", "重新开始关卡", "重新開始關卡", "ステージをやり直す","챕터 재시작","รีสตาร์ทด่าน","Bắt đầu lại chương","Recommencer le chapitre","Перезапуск главы","Kapitel erneut beginnen",
            "Ricomincia capitolo","Bölüme Yeniden Başla","Reiniciar capitulo","Reiniciar Capítulo","Uruchom rozdział ponownie"
        };
        /// <summary>
        /// The whole initializer sits on one line, unlike its neighbours. Only the commas decide
        /// the indices, so this does not matter.
        /// </summary>
        public static readonly string[] BackToMenu = { "Return to Main Menu", "返回标题画面", "返回標題畫面", "タイトル画面に戻る","메뉴로 돌아가기","กลับสู่เมนูหลัก","Quay lại menu chính","Menu principal","В главное меню","Zurück zum Hauptmenü","Torna al menù principale","Ana Menüye Dön","Volver al menú principal","Retornar ao Menu Principal","Powróć do głównego menu" };

        /// <summary>
        /// The warning texts from here to AlertQuitAndDiscard share the pattern "discard progress
        /// and …". Each differs only in its destination: last checkpoint, chapter restart, main
        /// menu or desktop.
        /// </summary>
        public static readonly string[] AlertOverwriteCheckpoint = { "Discard progress and start from last checkpoint?", "是否放弃当前进度，并从上一个检查点开始？","是否放棄目前進度，並從上一個存檔點開始？","現在の進行度を放棄し、一つ前のチェックポイントから始めますか？","현 게임을 종료하고,지난 체크포인트부터 시작하시겠습니까?",
            "ต้องการหยุดเล่นและกลับไปที่เช็คพอยท์ก่อนหน้าหรือไม่?","Hủy tiến trình và bắt đầu từ điểm đánh dấu gần nhất?","Abandonner la progression et reprendre depuis le dernier point de contrôle ?","Начать с последнего сохранения с потерей текущего прогресса?",
            "Fortschritt löschen und am letzten Checkpoint beginnen?","Vuoi cancellare il progresso e ricominciare dall'ultimo checkpoint?","İlerlemeyi sil ve son kaydedilen noktadan başla?","¿Descartar progreso y comenzar desde el último punto de control?","Descartar progresso e começar do último checkpoint?",
            "Porzucić postęp i rozpocząć od ostatniego punktu kontrolnego?"
        };
        /// <summary>
        /// Most entries sit on one long source line, which changes nothing about their order.
        /// </summary>
        public static readonly string[] AlertRestartChapter = { "Discard progress and restart the current chapter?", "是否放弃当前进度，并重新开始当前关卡？","是否放棄目前進度，並重新開始此關卡？","現在の進行度を放棄し、このステージをやり直しますか？",
            "현 게임을 종료하고 현 챕터를 재시작하시겠습니까?","ต้องการหยุดเล่นและเริ่มเล่นด่านนี้ใหม่หรือไม่?","Hủy tiến trình và bắt đầu lại chương hiện tại?","Abandonner la progression et recommencer le chapitre en cours ?","Перезапустить текущую главу с потерей текущего прогресса?","Fortschritt löschen und Kapitel neu beginnen?","Vuoi cancellare il progresso e ricominciare questo capitolo?","İlerlemeyi sil ve mevcut bölüme yeniden başla?","¿Descartar progreso y reiniciar el capitulo actual?","Descartar progresso e reiniciar o capítulo atual?","Porzucić postęp i ponownie rozpocząć obecny rozdział?"
        };
        /// <summary>
        /// Matches BackToMenu by purpose, but the two are separate arrays, so they must be indexed
        /// with the same language to stay consistent.
        /// </summary>
        public static readonly string[] AlertBackToMenu = { "Discard progress and return to main menu?", "是否放弃当前进度，并返回标题画面？","是否放棄目前進度，並返回標題畫面？","現在の進行度を放棄し、タイトル画面へ戻りますか？",
            "현 게임을 종료하고 메인 메뉴로 돌아가시겠습니까?","ต้องการหยุดเล่นและกลับสู่เมนูหลักหรือไม่?","Hủy tiến trình và quay lại menu chính?","Abandonner la progression et retourner à l'écran titre ?",
            "Вернуться в главное меню с потерей текущего прогресса?","Fortschritt löschen und zum Hauptmenü zurückkehren?","Vuoi cancellare il progresso e tornare al menù principale?","İlerlemeyi sil ve ana menüye geri dön?",
            "¿Descartar progreso y volver al menú principal?","Descartar progresso e retornar ao menu principal?","Porzucić postęp i powrócić do głównego menu?"
        };
        /// <summary>
        /// Desktop-quit text for when progress would be lost. AlertQuit above is the variant
        /// without the warning about progress.
        /// </summary>
        public static readonly string[] AlertQuitAndDiscard = { "Discard progress and quit the game?", "是否放弃当前进度，并退出到桌面？","是否放棄目前進度，並退出到桌面？",
            "現在の進行度を放棄し、ゲームを終了しますか？","현 게임을 종료하고 바탕화면으로 돌아가시겠습니까?","ต้องการหยุดเล่นและกลับสู่หน้าเดสก์ทอปหรือไม่?","Hủy tiến trình và thoát  trò chơi?","Abandonner la progression et quitter le jeu ?",
            "Выйти из игры с потерей текущего прогресса?","Fortschritt löschen und Spiel beenden?","Vuoi cancellare il progresso e chiudere?",
            "İlerlemeyi sil ve oyundan çık?","¿Descartar progreso y salir del juego?","Descartar progresso e sair do jogo?","Porzucić postęp i zamknąć grę?"
        };

        /// <summary>
        /// Unlike LanguageList, whose entries are written in their own languages, this label is
        /// translated per index like the other tables.
        /// </summary>
        public static readonly string[] Language = { "Language", "语言", "語言", "言語","언어","ภาษา","Ngôn ngữ","Langue","Язык","Sprache","Lingua","Dil","Idioma","Idioma","Język" };
        /// <summary>
        /// The Simplified Chinese (1) and Traditional Chinese (2) entries differ in wording as well
        /// as in script.
        /// </summary>
        public static readonly string[] JoystickConnectionError = { "Controller disconnected. Please reconnect.", "与手柄的连接已断开，请重新连接。",
            "與手把的連線已斷開，請重新連線。","ゲームパットとの接続が切断されました、もう一度接続してください。","컨트롤러의 연결이 끊어졌습니다, 다시 연결해주세요.","ขาดการเชื่อมต่อกับจอยสติ๊ก กรุณาเชื่อมต่ออีกครั้ง",
            "Đã ngắt kết nối bộ điều khiển. Vui lòng kết nối lại.","Manette déconnectée. Veuillez la reconnecter.","Геймпад отключен. Подключите снова.","Eingabegerät getrennt. Bitte erneut verbinden.","Dispositivo di controllo disconnesso. Ricollegare.",
            "Oyun kumandası bağlı değil. Lütfen tekrar bağla.","Mando Desconectado. Por favor conectalo.","Controle desconectado. Por favor, reconecte.","Kontroler rozłączony. Połącz ponownie."
        };

        /// <summary>
        /// The text asks the player to adjust brightness until six figures can be seen, and the
        /// translations keep the count of six. Some spell it out, while others write "6", as at
        /// indices 3, 4, 5 and 13.
        /// </summary>
        public static readonly string[] BrightnessHint = { "Adjust the brightness until you can see all six girls.", "调节亮度直到可以看到所有六个女孩。",
            "調節亮度，直到六個女孩都能清楚看見。","6人の女の子が見えるようになるまで明るさを調節。","6명의 여자아이들 모두를 볼 수 있을 때까지, 밝기를 조정하세요.","ปรับความสว่างจนเห็นเด็กสาวทั้ง 6 คน",
            "Điều chỉnh độ sáng cho đến khi nhìn thấy tất cả sáu cô gái.","Ajustez la luminosité jusqu'à ce que vous puissiez voir les six filles.","Отрегулируйте яркость таким образом, чтобы были видны все 6 девочек.","Verändere die Helligkeit, bis du alle sechs Mädchen sehen kannst.","Modifica la luminosità finché tutte e sei le ragazze sono visibili.",
            "Altı kızın tamamını görecek şekilde parlaklığı ayarla.","Ajusta el brillo hasta que puedas ver a las seis chicas.","Ajuste o brilho até que você possa ver as 6 meninas.","Dostosuj jasność, aż zobaczysz wszystkie sześć dziewcząt."
        };

        /// <summary>
        /// Every entry except English (0) and Thai (5) puts "\n" before the slash. That places the
        /// second action on its own line wherever the string is rendered.
        /// </summary>
        public static readonly string[] KeyboardPauseMenuAndBack = { "Pause Menu/Back", "暂停菜单\n/返回", "暫停選單\n／返回", "一時停止メニュー\n/戻る","메뉴 일시중지\n/돌아가기","พัก/กลับ","Tạm dừng menu\n/Quay lại","Menu Pause\n/Retour","Меню\n/Назад","Pause\n/Zurück","Pausa\n/Indietro","Duraklatma\n/Geri","Menú de pausa\n/Atrás","Menu de Pausa\n/Voltar","Wstrzymaj menu\n/powrót" };
        /// <summary>
        /// French at 7 and Russian at 8 split a single word across lines with "\n" followed by a
        /// hyphen. The other entries are single-line.
        /// </summary>
        public static readonly string[] KeyboardCharacterMove = { "Move Character", "人物移动", "人物移動", "キャラクター移動","캐릭터 이동","ขยับตัวละคร","Di chuyển nhân vật","Déplace\n-ment",
            "Пере\n-движение","Bewegen","Movimento","Hareketler","Mover personaje","Mover Personagem","Przesuń postać"
        };
        /// <summary>
        /// Russian at 8 puts the hyphen before the "\n" and a space after it, unlike the French at
        /// 7 and Spanish at 12, which put the hyphen after the break. The whitespace is part of
        /// each string.
        /// </summary>
        public static readonly string[] KeyboardInteract = { "Interact", "使用", "使用", "使用する","사용","ใช้","Tương tác","Inter\n-action","Дейс-\n твие","Aktion","Azione","Aksiyon",
            "Inter\n-actuar","Interagir","Działaj"
        };
        /// <summary>
        /// The Korean entry at 4 ends with a trailing space, which is part of the string.
        /// </summary>
        public static readonly string[] KeyboardCancel = { "Cancel", "退出", "退出", "退出する","나가기 ","ออก","Hủy","Annuler","Отмена","Abbrechen","Cancella","İptal","Cancelar",
            "Cancelar","Anuluj"
        };

        /// <summary>
        /// Each entry uses "\n/" to move the second action to its own line. Portuguese at 13 adds
        /// two more breaks inside "Personagem", so it renders over four lines.
        /// </summary>
        public static readonly string[] JoystickChacterMove = { "Move Character\n/Select Object", "人物移动\n/目标选择", "人物移動\n／目標選擇", "キャラクター移動\n/目標選択","캐릭터 이동\n/타겟 선택","ขยับตัวละคร\n/เลือกเป้าหมาย",
            "Di chuyển nhân vật\n/Chọn vật thể","Déplacement\n/Objets","Движение\n/Выбор объекта","Bewegen\n/Objekt auswählen","Movimento\n/Seleziona oggetto","Hareketler\n/Nesne Seç","Mover personaje\n/Seleccionar objeto","Mover \n-Person\n-agem\n/Selecionar Objeto","Przesuń postać\n/wybierz obiekt"
        };
        /// <summary>
        /// A single-action label, the gamepad counterpart of KeyboardPauseMenuAndBack, which
        /// combines pause and back.
        /// </summary>
        public static readonly string[] JoystickPauseMenu = { "Pause Menu", "暂停菜单", "暫停選單", "ポーズメニュー","메뉴 일시 정지","พัก","Tạm dừng menu","Menu pause",
            "Меню","Pause","Pausa","Duraklatma Menüsü","Menú de pausa","Menu de Pausa","Wstrzymaj menu"
        };
        /// <summary>
        /// Positions 1 and 2 share "背包"; positions 10 and 12 share "Inventario".
        /// </summary>
        public static readonly string[] JoystickInventory = { "Inventory", "背包", "背包", "バッグパック","가방","กระเป๋าสะพาย","Danh mục kiểm tra","Inventaire","Инвентарь","Inventar",
            "Inventario","Envanter","Inventario","Inventário","Inwentarz"
        };
        /// <summary>
        /// Entries separate the two actions with a slash. Spanish at 12 adds spaces around it,
        /// while the others do not.
        /// </summary>
        public static readonly string[] JoystickBack = { "Back/Cancel", "返回/退出", "返回／退出", "戻る/退出する","돌아가기/나가기","กลับ/ออก","Quay lại/Hủy","Retour/Annuler","Назад/Отмена","Zurück/Abbrechen",
            "Indietro/Cancella","Geri/İptal","Atrás / Cancelar","Voltar/Cancelar","Powrót/anuluj"
        };
        /// <summary>
        /// Shares its Russian entry, including the internal line break, with KeyboardInteract[8].
        /// The two arrays still differ elsewhere, for example French "Interaction" here against
        /// "Inter\n-action" there.
        /// </summary>
        public static readonly string[] JoystickInteract = { "Interact", "使用", "使用", "使う","사용","ใช้","Tương tác","Interaction","Дейс-\n твие","Aktion","Azione",
            "Aksiyon","Interactuar","Interagir","Działaj"
        };

        /// <summary>
        /// The Chinese, Japanese, Korean and Thai entries (1 to 5) repeat the matching entries of
        /// Yes rather than a word for "OK".
        /// </summary>
        public static readonly string[] OK = { "OK", "是", "是", "はい","네","ใช่","OK","OK","ОК","OK","OK","Tamam","Ok","OK","OK" };
        /// <summary>
        /// The text tells the player not to quit while a blinking icon shows that progress is being
        /// saved. The icon itself is not defined in this class.
        /// </summary>
        public static readonly string[] SaveAlert = { "Do not quit the game when the progress is being saved and this icon is blinking.", "游戏存档时这个图标会在画面中闪烁，此时请勿退出游戏",
            "遊戲存檔時這個圖示會在畫面中閃爍，此時請勿退出遊戲","ゲームセーブ中は画面内にこの絵が点滅します。このときはゲームを退出しないでください。","게임 상태 저장 시, 이 아이콘이 화면에서 깜박일 수 있으니, 이때 로그아웃 하지 마십시오.","กรุณาอย่าออกจากเกม เมื่อทำการบันทึกเกมแล้วปรากฎแสงที่ไอคอน",
            "Đừng thoát trò chơi khi đang lưu tiến trình và biểu tượng này đang nhấp nháy.","Veuillez ne pas quitter la partie lorsque l'icône de sauvegarde clignote.",
            "Не выходите из игры когда мигает эта иконка и идет процесс сохранения.","Beende das Spiel nicht, während dein Spiel gespeichert wird und dieses Zeichen blinkt.","Non terminare il gioco mentre sta salvando il tuo progresso e questo simbolo sta lampeggiando.",
            "İlerleme kaydedilirken ve bu ikon yanıp sönerken oyundan çıkma.","No abandones el juego cuando el progreso se está guardando y este icono esté parpadeando.","Não saia do jogo enquanto o progresso estiver sendo salvo e este ícone estiver piscando.",
            "Nie zamykaj gry, gdy zapisywany jest postęp i miga ta ikona."
        };

        /// <summary>
        /// Italian at 10 keeps the English "Credits". Spanish and Portuguese share "Créditos".
        /// </summary>
        public static readonly string[] Credits = { "Credits", "制作人员", "製作人員", "製作スタッフ","제작자","ผู้จัดทำ","Nhà sản xuất","Crédits","Создатели",
            "Mitwirkende","Credits","Jenerik","Créditos","Créditos","Napisy"
        };

        /// <summary>
        /// The Polish entry at 14 ends with a trailing space, which is kept as part of the string.
        /// </summary>
        public static readonly string[] TermsService = { "Terms of Service", "服务条款", "服務條款", "利用規約","서비스 약관","ข้อตกลงการให้บริการ","Các điều khoản dịch vụ",
            "Conditions d'utilisation","Условия обслуживания","Nutzungsbedingungen","Termini di servizio","Hizmet Kullanım Şartları","Términos de servicio","Termos de Serviço","Warunki korzystania "
        };
    }
}
