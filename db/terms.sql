-- Medical terms, ICD codes, record quality-check rules and structured small templates.
-- Loaded by db/setup.sh after schema.sql and seed.sql; seed rows go only into empty tables.

CREATE TABLE IF NOT EXISTS med_terms (
    term_id     SERIAL PRIMARY KEY,
    term_type   VARCHAR(40)  NOT NULL,
    term_text   VARCHAR(200) NOT NULL,
    creator_id  VARCHAR(20)  NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS icd_codes (
    icd_code    VARCHAR(20)  PRIMARY KEY,
    icd_name    VARCHAR(200) NOT NULL,
    input_code  VARCHAR(40)  NOT NULL DEFAULT ''
);

-- doc_type: document type name the rule applies to ('' = every type);
-- element_name: text that must appear in the record; value_required: text must follow it;
-- bug_level: 0 warning, 1 error.
CREATE TABLE IF NOT EXISTS qc_rules (
    rule_id        SERIAL PRIMARY KEY,
    doc_type       VARCHAR(100) NOT NULL DEFAULT '',
    element_name   VARCHAR(100) NOT NULL,
    value_required BOOLEAN      NOT NULL DEFAULT TRUE,
    bug_level      INTEGER      NOT NULL DEFAULT 1
);

-- templet_text: text with fields written as {field name}; a field named like a bind data
-- item (姓名, 性别, 年龄 ...) is filled from the current patient.
CREATE TABLE IF NOT EXISTS small_templets (
    templet_id    SERIAL PRIMARY KEY,
    templet_name  VARCHAR(100)  NOT NULL,
    dept_code     VARCHAR(20)   NOT NULL DEFAULT '',
    templet_text  VARCHAR(4000) NOT NULL
);

INSERT INTO med_terms (term_type, term_text)
SELECT * FROM (VALUES
    ('症状', '发热'), ('症状', '咳嗽'), ('症状', '胸闷气短'), ('症状', '恶心呕吐'),
    ('体征', '双肺呼吸音清,未闻及干湿性啰音'), ('体征', '心律齐,各瓣膜听诊区未闻及病理性杂音'),
    ('体征', '腹软,无压痛及反跳痛')) AS v
WHERE NOT EXISTS (SELECT 1 FROM med_terms);

INSERT INTO icd_codes (icd_code, icd_name, input_code)
SELECT * FROM (VALUES
    ('I10.x00', '原发性高血压', 'YFXGXY'),
    ('E11.900', '2型糖尿病', 'XTNB'),
    ('J18.900', '肺炎', 'FY'),
    ('J44.100', '慢性阻塞性肺病伴有急性加重', 'MXZSXFB'),
    ('I25.103', '冠状动脉粥样硬化性心脏病', 'GXB'),
    ('K35.900', '急性阑尾炎', 'JXLWY')) AS v
WHERE NOT EXISTS (SELECT 1 FROM icd_codes);

INSERT INTO qc_rules (doc_type, element_name, value_required, bug_level)
SELECT * FROM (VALUES
    ('入院记录', '主诉', TRUE, 1),
    ('入院记录', '现病史', TRUE, 1),
    ('入院记录', '既往史', TRUE, 0),
    ('入院记录', '体格检查', TRUE, 1),
    ('入院记录', '初步诊断', TRUE, 1),
    ('首次病程记录', '病例特点', TRUE, 1),
    ('首次病程记录', '诊疗计划', TRUE, 1),
    ('手术记录', '手术经过', TRUE, 1)) AS v
WHERE NOT EXISTS (SELECT 1 FROM qc_rules);

INSERT INTO small_templets (templet_name, templet_text)
SELECT * FROM (VALUES
    ('生命体征', '体温{体温}℃,脉搏{脉搏}次/分,呼吸{呼吸}次/分,血压{血压}mmHg。'),
    ('一般情况', '患者{病人姓名},{病人性别},{病人年龄},神志{神志},精神{精神}。')) AS v
WHERE NOT EXISTS (SELECT 1 FROM small_templets);
