-- MiroLor database (MariaDB / MySQL): the tables, procedures and triggers the app's queries use.
DROP TABLE IF EXISTS c_damsouser, c_damsouser_log, `0_app_init`, c_product, o_inlist, o_inchecklist, o_inaddlist, o_defectlist, o_innotes, oni_loglist;

CREATE TABLE c_damsouser (
    user VARCHAR(20) PRIMARY KEY,
    phone VARCHAR(13) NOT NULL,
    pw VARCHAR(10) NOT NULL,
    department VARCHAR(30),
    check_pw VARCHAR(5) NOT NULL DEFAULT 'TRUE'          -- 'TRUE': 초기 비밀번호 (전화번호 끝 4자리)
);

CREATE TABLE c_damsouser_log (
    idx INT AUTO_INCREMENT PRIMARY KEY,
    wdate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    user VARCHAR(20), program VARCHAR(50), department VARCHAR(30), action VARCHAR(200), detail_action TEXT
);

CREATE TABLE `0_app_init` (
    AppName VARCHAR(50) PRIMARY KEY,
    ServerName VARCHAR(50), Version VARCHAR(20), OTAURL VARCHAR(200), ExtStr VARCHAR(200)
);

CREATE TABLE c_product (
    barcode VARCHAR(30) PRIMARY KEY,
    prodcode VARCHAR(30), prodname VARCHAR(100), shape VARCHAR(30), image VARCHAR(100),
    gb VARCHAR(5) NOT NULL DEFAULT 'YES'
);

CREATE TABLE o_inlist (                                   -- 입고 예정 (발주서 / 팔렛트 / 품목)
    idx INT AUTO_INCREMENT PRIMARY KEY,
    d_day DATE, orderno VARCHAR(30), palletno VARCHAR(20), barcode VARCHAR(30),
    quantity INT NOT NULL DEFAULT 0, main_q INT NOT NULL DEFAULT 0, carton INT NOT NULL DEFAULT 0,
    state_gb INT NOT NULL DEFAULT 0,                      -- 1: 팔렛트 검수 완료
    end_gb INT NOT NULL DEFAULT 0                         -- 1: 발주서 마감
);

CREATE TABLE o_inchecklist (                              -- 입고 검수, o_inlist 의 행마다 (같은 idx)
    idx INT PRIMARY KEY,
    orderno VARCHAR(30), palletno VARCHAR(20), barcode VARCHAR(30), quantity INT, worker VARCHAR(20)
);

CREATE TABLE o_inaddlist (                                -- 입고 예정에 없는 품목 추가
    idx INT AUTO_INCREMENT PRIMARY KEY,
    orderno VARCHAR(30), palletno VARCHAR(20), barcode VARCHAR(30), quantity INT NOT NULL DEFAULT 0, user VARCHAR(20)
);

CREATE TABLE o_defectlist (                               -- 기타처리: defect_gb 0 불량, 1 파손, 2 식검
    idx INT AUTO_INCREMENT PRIMARY KEY,
    orderno VARCHAR(30), defect_gb INT NOT NULL, barcode VARCHAR(30), quantity INT NOT NULL DEFAULT 0, user VARCHAR(20)
);

CREATE TABLE o_innotes (
    orderno VARCHAR(30) PRIMARY KEY,
    notes TEXT
);

CREATE TABLE oni_loglist (                                -- 수량 변경 이력 (트리거가 작성)
    idx INT AUTO_INCREMENT PRIMARY KEY,
    wdate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    user VARCHAR(20), orderno VARCHAR(30), palletno VARCHAR(20), barcode VARCHAR(30), defect VARCHAR(5),
    quantity INT, action VARCHAR(20)
);

DROP PROCEDURE IF EXISTS App_Login;
DROP PROCEDURE IF EXISTS ONi_Cal;
DELIMITER //
CREATE PROCEDURE App_Login(IN gb VARCHAR(20), IN a VARCHAR(50), IN b VARCHAR(50), IN c VARCHAR(50), IN d VARCHAR(50))
BEGIN
    IF gb = 'Login' THEN
        SELECT user, phone, pw, department, check_pw FROM c_damsouser WHERE user = a AND pw = b;
    ELSEIF gb = 'ChangePW' THEN
        UPDATE c_damsouser SET pw = a, check_pw = 'FALSE' WHERE user = b;
    END IF;
END //

CREATE PROCEDURE ONi_Cal(IN p_orderno VARCHAR(30), IN p_palletno VARCHAR(20))
BEGIN
    SELECT IFNULL(p.shape, '') AS shape, c.barcode, IFNULL(p.prodname, '') AS prodname, IFNULL(l.quantity, 0) AS in_q,
           IFNULL(c.quantity, 0) AS check_q, IFNULL(l.main_q, 0) AS main_q, IFNULL(l.carton, 0) AS carton, 'o_inchecklist' AS tname
    FROM o_inchecklist c LEFT JOIN o_inlist l ON c.idx = l.idx LEFT JOIN c_product p ON c.barcode = p.barcode
    WHERE c.orderno = p_orderno AND c.palletno = p_palletno
    UNION ALL
    SELECT IFNULL(p.shape, ''), a.barcode, IFNULL(p.prodname, ''), 0, a.quantity, 0, 0, 'o_inaddlist'
    FROM o_inaddlist a LEFT JOIN c_product p ON a.barcode = p.barcode
    WHERE a.orderno = p_orderno AND a.palletno = p_palletno;
END //

CREATE TRIGGER o_inchecklist_log AFTER UPDATE ON o_inchecklist FOR EACH ROW
    IF NOT (NEW.quantity <=> OLD.quantity) THEN
        INSERT INTO oni_loglist(user, orderno, palletno, barcode, quantity, action)
        VALUES (NEW.worker, NEW.orderno, NEW.palletno, NEW.barcode, NEW.quantity, '검수');
    END IF //

CREATE TRIGGER o_inaddlist_log_in AFTER INSERT ON o_inaddlist FOR EACH ROW
    INSERT INTO oni_loglist(user, orderno, palletno, barcode, quantity, action)
    VALUES (NEW.user, NEW.orderno, NEW.palletno, NEW.barcode, NEW.quantity, '추가') //

CREATE TRIGGER o_inaddlist_log_up AFTER UPDATE ON o_inaddlist FOR EACH ROW
    IF NOT (NEW.quantity <=> OLD.quantity) THEN
        INSERT INTO oni_loglist(user, orderno, palletno, barcode, quantity, action)
        VALUES (NEW.user, NEW.orderno, NEW.palletno, NEW.barcode, NEW.quantity, '검수');
    END IF //

CREATE TRIGGER o_defectlist_log_in AFTER INSERT ON o_defectlist FOR EACH ROW
    INSERT INTO oni_loglist(user, orderno, barcode, defect, quantity, action)
    VALUES (NEW.user, NEW.orderno, NEW.barcode, NEW.defect_gb, NEW.quantity, '추가') //

CREATE TRIGGER o_defectlist_log_up AFTER UPDATE ON o_defectlist FOR EACH ROW
    IF NOT (NEW.quantity <=> OLD.quantity) THEN
        INSERT INTO oni_loglist(user, orderno, barcode, defect, quantity, action)
        VALUES (NEW.user, NEW.orderno, NEW.barcode, NEW.defect_gb, NEW.quantity, '수정');
    END IF //
DELIMITER ;
