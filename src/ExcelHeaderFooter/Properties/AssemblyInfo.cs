// log4netの設定をアプリケーション構成ファイルから読み込む
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
