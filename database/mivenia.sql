-- The picture database (MariaDB, run with lower_case_table_names=1).
-- Each connection adds IGNORE_SPACE to its sql_mode.

CREATE TABLE benutzer (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  login VARCHAR(64) NOT NULL UNIQUE,
  name VARCHAR(100)
);

-- USER lists every user; its column "user" is the login of the session's user, so that
-- "xuser.login=user" picks the user who is logged in.
CREATE SQL SECURITY INVOKER VIEW user AS
  SELECT id, login, name, SUBSTRING_INDEX(USER(), '@', 1) AS user FROM benutzer;

-- pfad is the name of the picture file (B<id>.<ext>, its thumbnail t<pfad>); art 1 is a RAW file
-- and art 2 a special file, named in datei, that the picture stands for.
CREATE TABLE bild (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  pfad VARCHAR(260) NOT NULL,
  datum DATETIME,
  art INT NOT NULL DEFAULT 0,
  datei VARCHAR(260),
  beschreibung VARCHAR(2000),
  eingefuegt DATETIME
);

-- The extra files that the RAW converter made for a RAW file: its sidecar, then its picture.
CREATE TABLE zusatzdatei (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idbild INT NOT NULL REFERENCES bild (id),
  pfad VARCHAR(260) NOT NULL
);

-- The folders that hold the picture files, each with the subfolders raw and special.
CREATE TABLE bildverzeichnis (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  pfad VARCHAR(260) NOT NULL
);

CREATE TABLE markierung (
  iduser INT NOT NULL REFERENCES benutzer (id),
  idbild INT NOT NULL REFERENCES bild (id),
  INDEX (iduser)
);

CREATE TABLE t_markierung (
  iduser INT NOT NULL REFERENCES benutzer (id),
  idbild INT NOT NULL REFERENCES bild (id),
  status INT NOT NULL DEFAULT 0,
  INDEX (iduser)
);

CREATE TABLE logbook (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idbild INT NOT NULL REFERENCES bild (id),
  date DATETIME NOT NULL,
  aktion VARCHAR(100)
);

-- Keywords, categories and places are trees: idparent is the term above (NULL at the top).
CREATE TABLE schlagwort (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(59) NOT NULL UNIQUE,
  idparent INT REFERENCES schlagwort (id)
);

CREATE TABLE bildschlagwort (
  idbild INT NOT NULL REFERENCES bild (id),
  idschlagwort INT NOT NULL REFERENCES schlagwort (id),
  PRIMARY KEY (idbild, idschlagwort)
);

CREATE TABLE kategorie (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(29) NOT NULL UNIQUE,
  idparent INT REFERENCES kategorie (id)
);

CREATE TABLE bildkategorie (
  idbild INT NOT NULL REFERENCES bild (id),
  idkategorie INT NOT NULL REFERENCES kategorie (id),
  PRIMARY KEY (idbild, idkategorie)
);

CREATE TABLE ort (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(29) NOT NULL UNIQUE,
  idparent INT REFERENCES ort (id)
);

CREATE TABLE bildort (
  idbild INT NOT NULL REFERENCES bild (id),
  idort INT NOT NULL REFERENCES ort (id),
  PRIMARY KEY (idbild, idort)
);

CREATE TABLE person (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  vorname VARCHAR(24) NOT NULL,
  nachname VARCHAR(34) NOT NULL,
  UNIQUE (vorname, nachname)
);

CREATE TABLE bildperson (
  idbild INT NOT NULL REFERENCES bild (id),
  idperson INT NOT NULL REFERENCES person (id),
  PRIMARY KEY (idbild, idperson)
);
